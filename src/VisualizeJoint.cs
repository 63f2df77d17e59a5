using UnityEngine;

[ExecuteInEditMode]
public class VisualizeJoint : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Also draws in the editor: a red dot at this joint and a line to each direct child only.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.position, 0.01f);
        foreach (Transform child in transform)
        {
           
            Gizmos.DrawLine(transform.position, child.position);
        }

    }
}
