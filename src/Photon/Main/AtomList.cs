using System.Collections.Generic;
using UnityEngine;

namespace Photon.Main
{
    /// <summary>
    /// Controls all the atoms. Atom registers/unregisters to this scipt when enabled/disabled.
    /// </summary>
    public static class AtomList
    {
        /// <summary>
        /// The stat of the list.
        /// </summary>
        private static List<Atom> m_Atoms = new List<Atom>();

        /// <summary>
        /// Register a new atom.
        /// </summary>
        /// <param name="atom">The atom to add.</param>
        public static void Register(Atom atom)
        {
            m_Atoms.Add(atom);
        }

        /// <summary>
        /// Unegister atom.
        /// </summary>
        /// <param name="atom">The atom to remove</param>
        public static void UnRegister(Atom atom)
        {
            m_Atoms.Remove(atom);
        }

        /// <summary>
        /// Find the nearest atom that can transmit a photon of inbound energy.
        /// </summary>
        /// <param name="energy">The energy of incoming photon.</param>
        /// <param name="position">The starting position of the photon.</param>
        /// <param name="atom">The detected atom.</param>
        /// <returns> True if atom can be located, false if not. </returns>
        public static bool FindTransmition(int energy, Vector2 position, out Atom atom)
        {
            List<int> possibleAtoms = new List<int>();
            List<float> distances = new List<float>();
            for (int i = 0; i < m_Atoms.Count; i++)
            {
                float distance;
                if ((m_Atoms[i].State == Atom.state.active)
                    && (m_Atoms[i].AbsorptionTest(energy, position, out distance)))
                {
                    possibleAtoms.Add(i);
                    distances.Add(distance);
                }
            }

            if (possibleAtoms.Count > 0)
            {
                int minIndex = 0;
                for (int i = 1; i < distances.Count; i++)
                {
                    if (distances[i] < distances[minIndex])
                    {
                        minIndex = i;
                    }
                }
                // possibleAtoms holds indices into m_Atoms, so the minimum distance index is
                // mapped back through it.
                atom = m_Atoms[possibleAtoms[minIndex]];
                return true;
            }
            atom = null;
            return false;
        }

        /// <summary>
        /// Get a list of active atoms that can absorb photon with inbound energy.
        /// </summary>
        /// <param name="energy">The inbound energy</param>
        /// <returns> A list of atom that can absorb inbound photons.</returns>
        public static List<Atom> FindAtomsWithValidAbsorption(int energy)
        {
            List<Atom> result = new List<Atom>();
            foreach (var atom in m_Atoms)
            {
                if ((atom.State == Atom.state.active)
                                        && (atom.AbsorptionTest(energy)))
                {
                    result.Add(atom);
                }

            }
            return result;
        }

        /// <summary>
        /// Get the number of active atoms.
        /// </summary>
        /// <returns> The number of active atoms. </returns>
        public static int GetNumberOfAtomsLive()
        {
            int count = 0;
            foreach (var atom in m_Atoms)
            {
                if (atom.State == Atom.state.active)
                {
                    count++;
                }

            }
            return count;
        }

        /// <summary>
        /// Get the number of queued atoms.
        /// </summary>
        /// <returns> The number of queued atoms. </returns>
        public static int GetNumberOfAtomsQueued()
        {
            int count = 0;
            foreach (var atom in m_Atoms)
            {
                if (atom.State == Atom.state.qued)
                {
                    count++;
                }

            }
            return count;
        }


    }
}
