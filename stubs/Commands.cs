// Stand-in of the device and the inspector: typed commands that run frames, feed input, press GUI
// buttons, and show or change what is in the scene.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Commands
	{
		const string Help = "commands: frame [N] | wait SECONDS | press NAME | click X Y | drag X1 Y1 X2 Y2 | touch FINGER PHASE X Y | key NAME | axis NAME VALUE | screen | inspect OBJECT | set OBJECT Component.field VALUE | call OBJECT Method | quit";

		// Reads commands, one a line, until the input ends or the application quits.
		public static void RunAll(TextReader input, bool echo)
		{
			string line;
			while (!Engine.quit && (line = input.ReadLine()) != null)
			{
				if (echo)
					Console.WriteLine("> " + line);
				Run(line);
			}
		}

		public static void Run(string line)
		{
			string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#"))
				return;
			string rest = string.Join(" ", w.Skip(1));
			try
			{
				switch (w[0])
				{
					case "frame": Frames(w.Length > 1 ? int.Parse(w[1]) : 1); break;
					case "wait": Frames((int)Math.Ceiling(Num(w[1]) / Time.Step - 1e-3)); break;
					case "press": GUI.Press(rest); break;
					case "click":
						Input.SetMouse(Num(w[1]), Num(w[2]), true);
						Frames(1);
						Input.SetMouse(Num(w[1]), Num(w[2]), false);
						Frames(1);
						break;
					case "drag":
						Input.SetMouse(Num(w[1]), Num(w[2]), true);
						Frames(1);
						for (int i = 1; i <= 5; i++)
						{
							Input.SetMouse(Num(w[1]) + (Num(w[3]) - Num(w[1])) * i / 5, Num(w[2]) + (Num(w[4]) - Num(w[2])) * i / 5, true);
							Frames(1);
						}
						Input.SetMouse(Num(w[3]), Num(w[4]), false);
						Frames(1);
						break;
					case "touch": Input.AddTouch(int.Parse(w[1]), Enum.Parse<TouchPhase>(w[2], true), Num(w[3]), Num(w[4])); break;
					case "key": Input.PressKey(Enum.Parse<KeyCode>(rest, true)); break;
					case "axis": Input.SetAxis(string.Join(" ", w.Skip(1).SkipLast(1)), Num(w[^1])); break;
					case "screen":
						foreach (GUIElement e in GUI.recorded)
							Console.WriteLine(e);
						break;
					case "inspect": Inspect(rest); break;
					case "set":
						// The object's name may hold spaces: it runs up to the Component.field word.
						int at = Array.FindIndex(w, 2, x => x.Contains('.') && char.IsLetter(x[0]));
						Set(string.Join(" ", w[1..at]), w[at], string.Join(" ", w.Skip(at + 1)));
						break;
					case "call": Named(string.Join(" ", w[1..^1])).SendMessage(w[^1]); break;
					case "quit": Application.Quit(); break;
					default: Console.WriteLine(Help); break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is InvalidOperationException || e is InvalidCastException)
			{
				Console.WriteLine(e.Message + "\n" + Help);
			}
		}

		static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

		static void Frames(int n)
		{
			for (int i = 0; i < n && !Engine.quit; i++)
				Engine.Frame();
		}

		// The active object of that name, else an inactive one.
		static GameObject Named(string name) =>
			GameObject.Find(name) ?? Engine.SceneObjects().FirstOrDefault(g => g.name == name) ?? throw new ArgumentException("No object named " + name);

		static void Inspect(string name)
		{
			GameObject g = Named(name);
			Transform t = g.transform;
			Console.WriteLine(g.name + (g.activeInHierarchy ? "" : " (inactive)") + " tag " + g.tag + " layer " + g.layer);
			Console.WriteLine("  Transform position " + t.position + " eulerAngles " + t.eulerAngles + " localScale " + t.localScale + " children " + t.childCount);
			foreach (Component c in g.components.Skip(1))
			{
				Console.WriteLine("  " + c.GetType().Name + (c is Behaviour b && !b.enabled ? " (disabled)" : ""));
				// Static fields are listed here too, and Set can change them, such as
				// ShopPhase.dosh, which the engine's inspector does not show.
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
					Console.WriteLine("    " + f.Name + " = " + Format(f.GetValue(f.IsStatic ? null : c), 0));
				// The stand-in's own read-outs, such as a renderer's material or a body's velocity.
				foreach (PropertyInfo p in c.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
					if (p.DeclaringType.IsSubclassOf(typeof(Component)) && p.DeclaringType != typeof(Behaviour) && p.Name != "material")
						Console.WriteLine("    " + p.Name + " = " + Format(p.GetValue(c), 0));
			}
		}

		static string Format(object v, int depth)
		{
			switch (v)
			{
				case null: return "null";
				case string s: return "\"" + s + "\"";
				case float f: return f.ToString("0.###", CultureInfo.InvariantCulture);
				case UnityEngine.Object o: return o ? o.name : "null";
				case IEnumerable e when depth < 2: return "[" + string.Join(", ", e.Cast<object>().Select(x => Format(x, depth + 1))) + "]";
				default:
					if (v.GetType().IsClass && v.GetType().IsSerializable && depth < 2)
						return "{" + string.Join(", ", v.GetType().GetFields().Select(f => f.Name + "=" + Format(f.GetValue(v), depth + 1))) + "}";
					return v.ToString();
			}
		}

		// Sets a public field (or property) of a component, as the engine's inspector does.
		static void Set(string name, string target, string value)
		{
			string[] parts = target.Split('.');
			Component c = Named(name).components.FirstOrDefault(x => x.GetType().Name == parts[0]) ?? throw new ArgumentException("No component " + parts[0]);
			MemberInfo m = c.GetType().GetMember(parts[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).FirstOrDefault()
				?? throw new ArgumentException("No field " + target);
			Type type = m is FieldInfo fi ? fi.FieldType : ((PropertyInfo)m).PropertyType;
			// Only enums and values Convert.ChangeType builds from text (numbers, bools, strings)
			// can be set; a Vector3 or object reference throws InvalidCastException, which Run
			// catches, while the engine's inspector edits those too.
			object parsed = type.IsEnum ? Enum.Parse(type, value, true) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			if (m is FieldInfo field)
				field.SetValue(field.IsStatic ? null : c, parsed);
			else
				((PropertyInfo)m).SetValue(c, parsed);
		}
	}
}
