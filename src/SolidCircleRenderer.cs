using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class SolidCircleRenderer : MonoBehaviour
{
    private LineRenderer line;

    [SerializeField] private float segmentMultiplier = 1;

    private int segments = 0;
    private float xradius = 0;
    private float yradius = 0;

    public void Start()
    {
        line = GetComponent<LineRenderer>();
    }

    public void CreateCircle(float radius)
    {
        // Fetches the LineRenderer in case this is called before Unity has run Start.
        Start();
        //assigns the radius to our x and y radius
        xradius = radius;
        yradius = radius;
        //how big do we need to make it for it to appear consistent in quality?
        segments = Mathf.RoundToInt(2 * Mathf.PI * radius * segmentMultiplier);
        //adds a position for each segment of radius + 1
        line.positionCount = segments + 1;
        line.useWorldSpace = false;
        CreatePoints();
    }

    private void CreatePoints ()
    {
        float x;
        float y;
        float z = 0f;

        // Points start 20 degrees around from the top of the circle.
        float angle = 20f;

        for (int i = 0; i < (segments + 1); i++)
        {
            // Sin for x and cos for y places angle 0 at the top.
            x = Mathf.Sin(Mathf.Deg2Rad * angle) * xradius;
            y = Mathf.Cos(Mathf.Deg2Rad * angle) * yradius;

            //adds x's and y's, z remains constant, to the points in line's position array
            line.SetPosition(i, new Vector3(x, y, z));

            angle += (360f / segments);
        }
    }
}
