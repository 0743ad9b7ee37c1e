/*
 * Draws an atom's energy level as a dashed circle with a LineRenderer, together with a rotated
 * energy label. An Animator float, SpeedMultiplier, sets the spin direction: positive is treated
 * as clockwise and negative as counterclockwise. CreateCircle must run before the direction
 * helpers, because it calls Start itself to fetch the animator; Atom calls it right after
 * Instantiate, before Unity's own Start.
 */
using UnityEngine;

namespace Photon.Rendering {
  public class CircleRenderer : MonoBehaviour
  {
    public enum RotationDirection
    {
      Clockwise,
      Counterclockwise
    }


    int segments;
    float xradius;
    float yradius;
    [SerializeField] private float segmentMultiplier = 1;
    [SerializeField] private float dashesPerSegment;
    [SerializeField] private float segmentWidth = 1;
    [SerializeField] private RectTransform labelBorder;
    [SerializeField] private TextMesh levelLabel;
    [SerializeField] private LineRenderer line;
    [SerializeField] private float textYAboveCircle = 0.2125f;
    private Animator animator;
    [SerializeField] private bool textIsFlat = false;
    const float Level_Radius_Multiplier = 100.0f;

    public void Start()
    {
      animator = line.gameObject.GetComponent<Animator>();
    }

    public void Update()
    {
      // Every instance reads these keys, so one Q press reverses every circle in the scene.
      if (Input.GetKeyDown(KeyCode.Q))
      {
        ReverseDirection();
      }

      if (Input.GetKeyDown(KeyCode.W))
      {
        SetSpeed(2.0f);
      }

      if (Input.GetKeyDown(KeyCode.E))
      {
        MultiplySpeed(1.5f);
      }
    }

    public void SetSpeed(float newSpeed)
    {
      animator.SetFloat("SpeedMultiplier", newSpeed);
    }

    public void MultiplySpeed(float newSpeedMultiplier)
    {
      animator.SetFloat("SpeedMultiplier", animator.GetFloat("SpeedMultiplier") * newSpeedMultiplier);
    }

    public void ReverseDirection()
    {
      // Also clamps the result to -1..1, so a multiplier of 2 becomes -1, not -2.
      float newMultiplier = Mathf.Clamp(-1.0f * animator.GetFloat("SpeedMultiplier"), -1.0f, 1.0f);
      animator.SetFloat("SpeedMultiplier", newMultiplier);
    }

    public void SetDirection(RotationDirection newDirection)
    {
      // Reverses only when the current sign opposes the request; a multiplier near zero is left
      // unchanged.
      if ((newDirection == CircleRenderer.RotationDirection.Clockwise && animator.GetFloat("SpeedMultiplier") < -float.Epsilon)
          || (newDirection == CircleRenderer.RotationDirection.Counterclockwise && animator.GetFloat("SpeedMultiplier") > float.Epsilon))
      {
        ReverseDirection();
      }
    }

    /// <summary>
    /// Set circle colour
    /// </summary>
    /// <param name="color"></param>
    public void SetColor(Color color)
    {
      // Only the first material is tinted.
      line.materials[0].color = color;
    }

    public void CreateCircle(float radius, int energy, bool clockwise, float textRotationAngle)
    {
      // Fetches the animator now, since Unity's own Start has not yet run when this is called.
      Start();
      xradius = radius;
      yradius = radius;
      //speed should = 2pi / r*2pi = 1/r
      animator.speed = Mathf.PI / (xradius * Mathf.PI);
      //segments required is Mathf.floor(circumference) * multiplier
      segments = (int)Mathf.Round(2*Mathf.PI*radius*segmentMultiplier);
      line.startWidth = segmentWidth;
      line.endWidth = segmentWidth;
      // The extra point repeats the first angle, which closes the loop. With radius 1 and a
      // multiplier of 1, round(6.28) gives 6 segments and 7 points.
      line.positionCount = segments + 1;
      line.useWorldSpace = false;

      // Needs segments and both radii set first.
      CreatePoints();

      // Places the label just above the circle's top before the rotation below moves it.
      labelBorder.anchoredPosition = new Vector2(0, radius + textYAboveCircle);
      levelLabel.text = energy.ToString();
      levelLabel.GetComponent<MeshRenderer>().sortingLayerName = "Atoms";
      if (clockwise)
      {
        SetDirection(RotationDirection.Clockwise);
      }
      else
      {
        SetDirection(RotationDirection.Counterclockwise);
      }
      Vector3 forward = new Vector3(0, 0, -1);
      // Rotating about -z turns a positive angle clockwise around the circle's centre. Atom passes
      // 90 - 45 * level, so level 0's label moves to the right side.
      labelBorder.RotateAround(transform.position, forward, textRotationAngle);
      if (textIsFlat)
      {
        // Keeps the label's new position but makes its text upright again.
        labelBorder.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
      }
    }

    /// <summary>
    /// Position points along circle of specified radius, length = width
    /// </summary>
    private void CreatePoints()
    {
      float x;
      float y;
      float z = 0f;
      // Points start 20 degrees clockwise from +y, since x uses sin and y uses cos.
      float angle = 20f;

      for (int i = 0; i < (segments + 1); i++)
      {
        //calculate positon
        x = Mathf.Sin(Mathf.Deg2Rad * angle) * (xradius);
        y = Mathf.Cos(Mathf.Deg2Rad * angle) * (yradius);

        line.SetPosition(i, new Vector3(x, y, z));

        // Each step is 360 / segments degrees, so the last point lands back on the start angle.
        angle += (360f / segments);
      }
      // Texture tiling scales with the segment count, so the dash count grows with the circle's
      // circumference.
      float effScale = segments * dashesPerSegment;
      line.materials[0].mainTextureScale = new Vector3(effScale, 1, 1);
    }
  }
} // namespace Photon.Rendering
