/*
 * Shows the gun's remaining shots as a row of sprite copies under bulletArea. SpawnBullets
 * rebuilds the row from the template, and UseBullet plays a Destroy animation on the last copy and
 * then removes it. Gun calls SpawnBullets once at Start and UseBullet once per shot, so the row
 * shrinks from its far end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Photon.Main
{
    /// <summary>
    /// Sets the number of bullets as dots on the exterior of the gun
    /// </summary>
    [RequireComponent(typeof(Gun))]
    public class AmmoHolder : MonoBehaviour
    {
        private Gun gun;

        [SerializeField]
        private SpriteRenderer bulletObjTemplate;

        [SerializeField]
        private List<SpriteRenderer> bulletObjList;

        [SerializeField]
        private Transform bulletArea;

        [SerializeField]
        private float margin = 0.1f;

        private void Start()
        {
            gun = GetComponent<Gun>();
        }

        public void SpawnBullets(int num)
        {
            // Clears first, so a repeated call replaces the row instead of adding to it.
            ClearBullets();

            SpriteRenderer bullet;

            Vector2 lastPos = new Vector2(0, 0);
            //Distance between two bullet is 1.25
            for (int i = 0; i < num; i++)
            {
                // Dots sit 1.25 local units apart and the first starts at 1.25, not 0: three
                // bullets give x = 1.25, 2.5 and 3.75.
                lastPos = new Vector2(lastPos.x + 1.25f, lastPos.y);
                bullet = Instantiate(bulletObjTemplate, bulletArea);
                // Each copy is activated explicitly, so an inactive template still yields visible
                // dots.
                bullet.gameObject.SetActive(true);
                Debug.Log("New Pos: " + lastPos.ToString());
                bullet.transform.localPosition = lastPos;
                bulletObjList.Add(bullet);
            }
        }

        internal void UseBullet()
        {
            //Remove last bullet in index
            if (bulletObjList.Count > 0)
            {
                // The highest index is the last dot spawned, so it is the one furthest along x.
                var lastBullet = bulletObjList[bulletObjList.Count - 1];
                bulletObjList.Remove(lastBullet);

                //Play Destroy animation
                lastBullet.GetComponent<Animator>().Play("Destroy");

                //Destory object
                Destroy(lastBullet.gameObject, 0.5f);
            }
        }

        private void ClearBullets()
        {
            // Iterates over an array snapshot, because removing items from the list while looping
            // over it directly would throw.
            foreach (var item in bulletObjList.ToArray())
            {
                bulletObjList.Remove(item);
                Destroy(item.gameObject);
            }
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
