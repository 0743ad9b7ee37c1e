using UnityEngine;

namespace Photon.Main
{
	/// <summary>
	/// Static values shared across scenes; Gun resets GunActive and ActiveBullets in Awake.
	/// </summary>
	public static class LevelStates
	{
        /// <summary>
        /// Toggles the gun at a level for weather or not the player can use it
        /// </summary>
        public static bool GunActive {get;set;}
        /// <summary>
        /// Stores if there are any atoms active at a given point in the level
        /// </summary>
        public static int ActiveAtoms {
            get
            {
                return AtomList.GetNumberOfAtomsLive();
            }
        }
        /// <summary>
        /// Incremented per fired or escaping bullet and decremented in Bullet.OnDestroy.
        /// </summary>
        public static int ActiveBullets { get; set; }
    }
}
