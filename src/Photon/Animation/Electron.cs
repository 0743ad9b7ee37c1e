/*
 * Orbits an electron around its parent's origin at a settable radius and can show a signed charge
 * label. Each frame the angle advances and the up vector scaled by the radius is rotated into the
 * local position. Atom code drives the radius and the label.
 */
using UnityEngine;

namespace Photon.Animation
{
    public class Electron : MonoBehaviour
    {
        [SerializeField] private float m_Speed = 10f;
        private float m_ElecRot = 0;
        [SerializeField] private bool m_AntiClock;

        private float m_ElecRadius;

        [SerializeField] private Color m_Positve;
        [SerializeField] private Color m_Negative;

        [SerializeField] private TextMesh lable;

        public float ElectronRadius
        {
            get
            {
                return m_ElecRadius;
            }
            set
            {
                m_ElecRadius = value;
            }
        }

        private void Start()
        {
            // The int overload of Random.Range excludes its maximum, so the start angle is a whole
            // degree from 0 to 359.
            m_ElecRot = UnityEngine.Random.Range(0, 360);
            lable.GetComponent<MeshRenderer>().sortingLayerName = "Photons";
        }

        private void Update()
        {
            // The modulo binds only to this frame's step, so m_ElecRot itself keeps growing. A
            // true m_AntiClock makes the angle fall, which Rotate turns into clockwise motion.
            transform.localPosition = Vector2Extension.Rotate(Vector2.up * m_ElecRadius, m_ElecRot += Time.deltaTime * m_Speed % 360 * (m_AntiClock ? -1 : 1));
        }

        public void SetLable(int charge, bool positive)
        {
            lable.gameObject.SetActive(true);
            lable.text = (positive ? "+" : "-") + charge;
            lable.color = positive ? m_Positve : m_Negative;
        }

        public void ClearLable()
        {
            lable.gameObject.SetActive(false);
        }
    }
}
