using UnityEngine;

public static class NoiseGen
{
  /// <param name="amplitude">Maximum offset pos & rot values</param>
  /// <param name="frequency">Influences "breakage" of the shake for complex movements (0 to 0.05)</param>
  /// <param name="octaves">Number of Strides (2 to 4)</param>
  /// <param name="persistance">Influences movement over amplitude over time (0.6 to 0.8)</param>
  /// <param name="lacunarity">Controls frequency over time (1.75 to 4)</param>
  /// <param name="burstFrequency">Affects duration of "shake moments" (0 to 1)</param>
  /// <param name="burstContrast">Changes higher(bigger), small(smaller) shakes (2 to 8)</param>
  /// <param name="time">Time.time (time since the start of the scene)</param>
  public static Vector2 Shake2D(float amplitude, float frequency, int octaves, float persistance, float lacunarity, float burstFrequency, int burstContrast, float time)
  {
    float tx = 0;
    float ty = 0;

    float constant = 1;
    float sumConstant = 0;
    float freq = frequency;

    //this is how many "bursts" or bumps are per shake
    float burstDampTime = time / (1 - burstFrequency);
    float burst = Mathf.PerlinNoise(burstDampTime, burstDampTime);
    //square or cube burst to allow for irregular shakes
    burst = Mathf.Pow(burst, burstContrast);

    for (int i = 0; i < octaves; i++)
    {
      //dampen the input coordinates by the freq to control
      //how "zoomed" in the Perlin Noise is sampled
      float dampTime = time / (1 - freq) / 10;
      //sample the noise for x and y
      float sampleX = Mathf.PerlinNoise(dampTime, 0.5f);
      float sampleY = Mathf.PerlinNoise(0.5f, dampTime);
      //translate the results into -1,1 space
      sampleX = (sampleX + 0.0352f) * 2 - 1;
      sampleY = (sampleY + 0.0345f) * 2 - 1;

      //apply constant
      tx += sampleX * constant;
      ty += sampleY * constant;
      sumConstant += constant;
      //start with the max constant, and decrease over octaves
      constant *= persistance;
      //the earlier octaves covers most of the shaking,
      //later octaves "breaks up" the shaking sub-randomly,
      //creating unique patterns
      freq *= lacunarity;
    }

    //reduce the bounded values by the burst
    tx *= burst;
    ty *= burst;

    //normalize the values into a -1 to 1 range
    tx /= sumConstant;
    ty /= sumConstant;

    //modify the normalized values by the amplitude
    tx *= amplitude;
    ty *= amplitude;

    return new Vector2(tx, ty);
  }
}
