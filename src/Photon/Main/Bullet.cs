/*
 * A photon projectile with two paths. Fire queues the target atom, moves to it, and on arrival
 * calls Transmit, plays the hit sound, hides the sprite and destroys itself after two seconds.
 * Escape flies the bullet off in a random direction for four seconds. Both paths raise
 * LevelStates.ActiveBullets, and OnDestroy lowers it, so the count covers bullets still moving or
 * fading, and the level failure check depends on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Photon.Main
{
	public class Bullet : MonoBehaviour 
	{
        /// <summary>
        /// Sprite rendered
        /// </summary>
        [HeaderAttribute("Sprite rendered")]
        [SerializeField] private SpriteRenderer m_SpriteRenderer;

        /// <summary>
        /// Audio clips
        /// </summary>
        [HeaderAttribute("Audio clips")]
        [SerializeField] private AudioClip m_HitClip;
        /// <summary>
        /// The fire clip loops while the bullet travels toward its target.
        /// </summary>
        [SerializeField] private AudioClip m_FireClip;
        [SerializeField] private AudioClip m_EscapeClip;

        /// <summary>
        /// Audio source
        /// </summary>
        [HeaderAttribute("Audio source")]
        [SerializeField] private AudioSource m_AudioSource;

        /// <summary>
        /// Absorbtion range
        /// </summary>
        private static float m_AbsorptionRange = 1;

        /// <summary>
        /// Speed to move at
        /// </summary>
        private static float m_MoveSpeed = 10;

        /// <summary>
        /// Set only by Fire; escaping bullets keep it null.
        /// </summary>
        private Atom m_TargetAtom;

        /// <summary>
        /// Fire replaces this default charge with the energy it is given.
        /// </summary>
        [SerializeField] private int m_Charge = 100;

        public int Charge
        {
            get
            {
                return m_Charge;
            }
            set
            {
                m_Charge = value;
            }
        }

        public void Fire(Atom newTarget, int newCharge)
        {
            m_TargetAtom = newTarget;
            m_Charge = newCharge;

            // Queuing takes the atom out of the active state, so FindTransmition and Gun skip it
            // while this bullet is on its way.
            m_TargetAtom.QuePhoton();

            StartCoroutine(MoveToTarget());
            // Balanced by the decrement in OnDestroy.
            LevelStates.ActiveBullets++;

            m_AudioSource.loop = true;
            m_AudioSource.clip = m_FireClip;
            m_AudioSource.Play();
        }

        public void Escape()
        {
            //Start Escape Movement
            StartCoroutine(EscapeRoutine());
            LevelStates.ActiveBullets++;

            m_AudioSource.loop = true;
            m_AudioSource.clip = m_EscapeClip;
            m_AudioSource.Play();
            StartCoroutine(FadeAudioRoutine());
        }

        IEnumerator FadeAudioRoutine()
        {
            float timePassed = 0;
            float timeTillEnd = 2f;
            while (timePassed < timeTillEnd)
            {
                // Linear fade over two seconds: at 0.5 s the volume is 0.75.
                m_AudioSource.volume = 1 - (timePassed / timeTillEnd);
                yield return null;
                timePassed += Time.deltaTime;
            }
        }

        IEnumerator EscapeRoutine()
        {
            // A random heading; the loop below moves along transform.right, so this picks the
            // escape direction.
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(0f, 360f)));
            float timePassed = 0;
            float totalTime = 4;
            while (timePassed < totalTime)
            {
                // At 10 units per second, four seconds carry the bullet about 40 units.
                transform.position += transform.right * Time.deltaTime * m_MoveSpeed;
                yield return null;
                timePassed += Time.deltaTime;
            }
            Destroy(gameObject);
        }

        IEnumerator MoveToTarget()
        {
            // MoveTowards never overshoots, and the loop stops once within 1 unit, so the atom is
            // reached without passing through it.
            while (Vector2.Distance(transform.position, m_TargetAtom.transform.position) > m_AbsorptionRange)
            {
                transform.position = Vector3.MoveTowards(
                    transform.position, m_TargetAtom.transform.position, Time.deltaTime * m_MoveSpeed);
                yield return null;
            }
            ReachTarget();
        }

        private void ReachTarget(){
            // play transmit animation on atom
            m_TargetAtom.Transmit(m_Charge);

            // play musics
            m_AudioSource.loop = false;
            m_AudioSource.clip = m_HitClip;
            m_AudioSource.Play();

            // get rid of bullet after music ends
            m_SpriteRenderer.enabled = false;
            StartCoroutine(FadeAudioRoutine());
            // The two second delay matches the fade length, so the hit sound can finish.
            Destroy(gameObject, 2f);

            // shake :)
            ScreenShake.Instance.StartShake();
        }

        private void OnDestroy()
        {
            // Balances the increments in Fire and Escape.
            LevelStates.ActiveBullets--;
        }
	}
}
