using UnityEngine;

namespace Photon.Main {
  /// <summary>
  /// Plain serialized data: one level's energy and whether it is drawn with the forbidden colour.
  /// </summary>
  [System.Serializable]
  public class EnergyLevel
  {
    [SerializeField] private bool m_Forbidden;

    /// <summary>
    /// Forbidden test
    /// </summary>
    public bool forbidden
    {
      get
      {
        return m_Forbidden;
      }
    }

    [SerializeField] private int m_Energy;

    /// <summary>
    /// Energy value
    /// </summary>
    public int energy
    {
      get
      {
        return m_Energy;
      }
    }
  }
} // namespace Photon.Main
