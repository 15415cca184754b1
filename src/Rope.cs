/*
 * Redraws a line between two transforms every frame with a LineRenderer. It hides the line while
 * they are more than 5 units apart and shows it again once they come closer.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class Rope : MonoBehaviour {
    public Transform startPosition;
    public Transform endPosition;

    [HideInInspector]
    public LineRenderer lr;

    public float width = 0.05f;

    Vector3[] positions;

    void Start()
    {
        positions = new Vector3[] { startPosition.position, endPosition.position };
        lr = GetComponent<LineRenderer>();
        lr.SetPositions(positions);
        lr.SetWidth(width, width);
    }

    void Update()
    {
        positions = new Vector3[] { startPosition.position, endPosition.position };
        lr.SetPositions(positions);

        if(Vector3.Distance(startPosition.position, endPosition.position) > 5)
        {
            lr.enabled = false;
        }
        else
        {
            lr.enabled = true;
        }
    }
}
