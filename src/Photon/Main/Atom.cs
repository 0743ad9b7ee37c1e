using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Animation;
using Photon.Rendering;

namespace Photon.Main
{
    /// <summary>
    /// An atom absorbs one photon whose energy equals a running sum of its levels, then decays
    /// level by level, emitting one photon per level, and finally disables itself.
    /// </summary>
    public class Atom : MonoBehaviour
    {
        public enum state
        {
            active,
            /// <summary>
            /// Set as soon as a bullet is fired at the atom, so the gun and other emitters skip it
            /// while the photon is in flight.
            /// </summary>
            qued, // used when the photon is incoming to avoid spamming
            depleted,
        }

        public enum renderState
        {
            normal,
            highlight,
        }

        private state m_State;

        public state State
        {
            get
            {
                return m_State;
            }
        }

        [SerializeField] private List<EnergyLevel> m_EnergyLevels = new List<EnergyLevel>();

        [SerializeField] private SolidCircleRenderer m_InnerCircle;

        [SerializeField] private CircleRenderer m_LevelCircle;

        [SerializeField] private Electron m_Electron;

        [SerializeField] private Bullet m_BulletPrefab;

        [SerializeField] private AnimationCurve m_ElectronAnimation;

        [SerializeField] private float m_ElectronAnimationTime;

        [SerializeField] private GameObject m_Death;

        [SerializeField] private float baseRadius = 1;

        [SerializeField] private float chargeScaling = 0.1f;

        [SerializeField] private Color m_NormalDotted = Color.white;

        [SerializeField] private Color m_Forbidden = Color.red;



        /// <summary>
        /// Registering in Awake while unregistering in OnDisable means a re-enabled atom would not
        /// be registered again.
        /// </summary>
        private void Awake()
        {
            AtomList.Register(this);

            int total = 0;
            m_InnerCircle.CreateCircle(baseRadius);

            for (int i = 0; i < m_EnergyLevels.Count; i++)
            {
                total += m_EnergyLevels[i].energy;
                CircleRenderer temp = Instantiate(m_LevelCircle, transform);

                // Ring radius grows with the cumulative energy, e.g. base 1, scaling 0.1, levels 2
                // and 3 give rings at 1.2 and 1.5. Rings alternate direction and labels step 45
                // degrees around.
                temp.CreateCircle(baseRadius + total * chargeScaling, m_EnergyLevels[i].energy,
                    (i % 2 == 0), 90 - (45 * i));

                if (m_EnergyLevels[i].forbidden)
                {
                    temp.SetColor(m_Forbidden);
                }
                else
                {
                    temp.SetColor(m_NormalDotted);
                }
            }

            m_Electron.ElectronRadius = baseRadius;
        }

        /// <summary>
        /// Unregister itself when disabled
        /// </summary>
        void OnDisable()
        {
            AtomList.UnRegister(this);
        }

        /// <summary>
        /// Get the total energy levels of this atom.
        /// </summary>
        /// <returns> The total energy level. </returns>
        public int GetFullCharge()
        {
            int sum = 0;
            for (int i = 0; i < m_EnergyLevels.Count; i++)
            {
                sum += m_EnergyLevels[i].energy;
            }
            return sum;
        }

        /// <summary>
        /// Shorthand test without return
        /// </summary>
        /// <param name="energy">The energy level.</param>
        /// <returns> True if atom can be absorbed, False if not. </returns>
        public bool AbsorptionTest(int energy)
        {
            return AbsorptionTest(energy, out _);
        }

        /// <summary>
        /// Check if a photon with given energy can be stored in atom.
        /// </summary>
        /// <param name="energy">The photon energy.</param>
        /// <param name="level">The highest energy level possible.</param>
        /// <returns> True if atom can be absorbed, False if not. </returns>
        public bool AbsorptionTest(int energy, out int level)
        {
            int total = 0;
            level = -1;
            for (int i = 0; i < m_EnergyLevels.Count; i++)
            {
                total += m_EnergyLevels[i].energy;
                if (total == energy)
                {
                    level = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check if a photon with given energy can be stored in atom, and how far the atom is from posiiton.
        /// </summary>
        /// <param name="energy">The photon energy.</param>
        /// <param name="position">The position to caculate distance from. </param>
        /// <param name="distance">The distance to position.</param>
        /// <returns> True if atom can be absorbed, False if not. </returns>
        public bool AbsorptionTest(int energy, Vector2 position, out float distance)
        {
            if (AbsorptionTest(energy))
            {
                distance = Vector2.Distance(transform.position, position);
                return true;
            }
            distance = -1;
            return false;
        }

        /// <summary>
        /// Set up atom for incoming photon.
        /// </summary>
        public void QuePhoton()
        {
            m_State = state.qued;
        }

        /// <summary>
        /// Initate transmition process.
        /// </summary>
        /// <param name="energy">The energy of photon inbound.</param>
        public void Transmit(int energy)
        {
            int level;
            if (AbsorptionTest(energy, out level))
            {
                StartCoroutine(TransmitProcess(energy, level));
            }
            else
            {
                throw new System.Exception("Invalid Energy for atom!!");
            }
        }

        /// <summary>
        /// Atom transmition process.
        /// </summary>
        /// <param name="energy">The energy of photon inbound.</param>
        /// <param name="level">The level that the photon will arrive at.</param>
        IEnumerator TransmitProcess(int energy, int level)
        {
            // inital incoming animation.
            float startRadius = m_Electron.ElectronRadius;
            // Radius depends on the photon energy, the same running sum the level rings use, so
            // the electron lands on that ring.
            float targetRadius = baseRadius + energy * chargeScaling;
            float aniPos = 0;
            m_Electron.SetLable(energy, true);
            while (aniPos < 1)
            {
                aniPos += Time.deltaTime / m_ElectronAnimationTime;
                m_Electron.ElectronRadius = Mathf.Lerp(startRadius, targetRadius, m_ElectronAnimation.Evaluate(aniPos));
                yield return null;
            }
            m_Electron.ElectronRadius = targetRadius;

            // decay
            for (int i = level; i >= 0; i--)
            {
                m_Electron.SetLable(m_EnergyLevels[i].energy, false);
                bool photon = false;
                aniPos = 0;
                energy -= m_EnergyLevels[i].energy;
                startRadius = targetRadius;
                targetRadius = baseRadius + energy * chargeScaling;
                while (aniPos < 1)
                {
                    // One photon per level, released halfway through that level's shrink
                    // animation.
                    if (aniPos > 0.5f && !photon)
                    {
                        photon = true;
                        Bullet temp = Instantiate(m_BulletPrefab, m_Electron.transform.position, Quaternion.identity);

                        Atom nearestAtom;
                        // The emitted photon carries only this level's energy and targets the
                        // nearest active atom whose running sum equals it; with none it flies off.
                        if (AtomList.FindTransmition(m_EnergyLevels[i].energy, transform.position, out nearestAtom))
                        {
                            temp.Fire(nearestAtom, m_EnergyLevels[i].energy);
                            temp.transform.right = (nearestAtom.transform.position - m_Electron.transform.position).normalized;
                        }
                        else
                        {
                            temp.Escape();
                        }
                    }
                    aniPos += Time.deltaTime / m_ElectronAnimationTime;
                    m_Electron.ElectronRadius = Mathf.Lerp(startRadius, targetRadius, m_ElectronAnimation.Evaluate(aniPos));
                    yield return null;
                }
                m_Electron.ElectronRadius = targetRadius;
            }

            m_Electron.ClearLable();

            // Transmition done, showing Boom>
            yield return new WaitForSeconds(0.1f);
            // State becomes depleted only after deactivation; OnDisable has already unregistered
            // the atom, so it no longer counts in AtomList either way.
            gameObject.SetActive(false);
            Instantiate(m_Death, transform.position, Quaternion.identity);
            m_State = state.depleted;
        }

        /// <summary>
        /// Set coloring for the gun targeting
        /// </summary>
        /// <param name="state"></param>
        public void RenderState(renderState state)
        {
            switch (state)
            {
                case renderState.highlight:
                    break;

                case renderState.normal:
                    break;
            }
        }
    }
}
