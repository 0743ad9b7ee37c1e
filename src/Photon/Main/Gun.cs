/*
 * Aims a barrel at the mouse and, on left click, fires a bullet at the atom under the cursor,
 * charged with that atom's full energy. It also owns the shot count, which AmmoHolder displays.
 * Awake resets the static LevelStates values, which would otherwise keep the previous level's
 * values, and GunActive drops to false once no shots remain.
 */
using UnityEngine;

namespace Photon.Main
{
    [RequireComponent(typeof(AmmoHolder))]
    public class Gun : MonoBehaviour
    {
        /// <summary>
        /// Bullet charges
        /// </summary>
        [HeaderAttribute("Bullet charges")]
        [SerializeField] private int m_Charges;

        /// <summary>
        /// Barrel transform
        /// </summary>
        [HeaderAttribute("Barrel transform")]
        [SerializeField] private Transform m_Barrel;

        /// <summary>
        /// Bullet prefab
        /// </summary>
        [HeaderAttribute("Bullet prefab")]
        [SerializeField] private Bullet m_BulletPrefab;

        private AmmoHolder ammoHolder;

        private void Start()
        {
            ammoHolder = GetComponent<AmmoHolder>();
            ammoHolder.SpawnBullets(m_Charges);
        }
        /// <summary>
        /// Goes false once no live atoms remain, which stops any further firing.
        /// </summary>
        private bool m_GunActive = true;
        private void Awake()
        {
            // Static values survive scene loads, so each level's gun resets them on creation.
            LevelStates.GunActive = true;
            LevelStates.ActiveBullets = 0;
        }

        void Fire(Atom target)
        {
            var bullet = Instantiate(m_BulletPrefab, transform.position, Quaternion.identity);
            // GetFullCharge is the sum of every level, so the absorption test matches at the last
            // level and the atom then decays through all levels.
            bullet.Fire(target, target.GetFullCharge());
            bullet.transform.right = (target.transform.position - transform.position);
            bullet.transform.right.Normalize();
            
            m_Charges--;
            ammoHolder.UseBullet();
            // With no shots left, LevelController can fail the level once the in-flight bullets
            // are gone.
            if (m_Charges <= 0)
            {
                LevelStates.GunActive = false;
            }
        }

        /// <summary>
        /// Update is called once per frame
        /// </summary>
        private void Update()
        {
            Vector2 worldMousePosition =    Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 directionVector = worldMousePosition - (Vector2)transform.position;
            // Atan2 measures from +x; subtracting 90 makes the barrel's local up point at the
            // mouse. With the mouse directly to the right, the rotation is 0 - 90 = -90.
            float rotationZ = Mathf.Atan2(directionVector.y, directionVector.x) * Mathf.Rad2Deg - 90;
            m_Barrel.transform.rotation = Quaternion.AngleAxis(rotationZ, Vector3.forward);

            // The barrel still turns before this early return, so aiming works even when firing is
            // blocked.
            if (!m_GunActive || m_Charges <= 0 || AtomList.GetNumberOfAtomsQueued() > 0){ //isn't initial state or has no charges or some atoms are in queue
                return;
            }

            if (AtomList.GetNumberOfAtomsLive() <= 0){
                m_GunActive = false;
            }

            if (Input.GetMouseButtonDown(0))
            {
                Atom atomUnderMouse = AtomUnderMouse();

                if (atomUnderMouse != null)
                {
                    // Queued or depleted atoms under the cursor are ignored.
                    if (atomUnderMouse.State != Atom.state.active) //it is in the middle of emiting a particle
                        return;
                    Fire(atomUnderMouse);
                }
            }
        }

        Atom AtomUnderMouse()
        {
            Atom hitAtom = null;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Returns the first 2D collider along the ray. The Atom component must sit on that
            // collider's own GameObject.
            RaycastHit2D hit = Physics2D.GetRayIntersection(ray);
            if (hit.collider != null)
            {
                hitAtom = hit.collider.GetComponent<Atom>();
            }
            return hitAtom;
        }

        int Modulos(int a, int b)
        {
            // Gives a non-negative remainder: a = -1, b = 4 gives (-1 + 4) % 4 = 3.
            return ((a % b) + b) % b;
        }
    }
}
