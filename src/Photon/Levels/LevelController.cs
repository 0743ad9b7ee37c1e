/*
 * Runs level flow across scene loads: it keeps an index into a list of scene names, loads scenes,
 * and shows a success or failure menu. Each frame it reads LevelStates, and the first frame that
 * meets an end condition triggers a result. m_LevelFinished blocks repeats until the sceneLoaded
 * callback clears it on the next load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Main;

namespace Photon.Levels
{
	public class LevelController : MonoBehaviour
	{
        [SerializeField]
        private string m_TitleScene = "Title";
        [SerializeField]
        private List<string> m_SceneList = new List<string>();

        private int m_CurrentSceneIndex;
        private string m_ActiveSceneName;

        [SerializeField]
        private GameObject m_LevelFinishedMenu;
        [SerializeField]
        private GameObject m_LevelFailedMenu;

        private bool m_LevelFinished;

        private void Awake()
        {
            // Survives scene loads, so the index and the sceneLoaded subscription carry from level
            // to level.
            DontDestroyOnLoad(gameObject);
            // Starts with the title name, so CheckLevelState does nothing until a load records a
            // level's name.
            m_ActiveSceneName = m_TitleScene;
        }

        private void OnEnable()
        {
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= OnLevelFinishedLoading;
        }

        public void LoadTitleScene()
        {
            SceneManager.LoadScene(m_TitleScene);
        }

        public void LoadFirstLevel()
        {
            // Starts at element 1, so element 0 is never loaded from here; the Shift+digit keys
            // also begin at 1.
            m_CurrentSceneIndex = 1;
            LoadCurrentIndexedScene();
        }

        public void LoadNextLevel()
        {
            // Wraps around: with 4 scenes, index 3 goes to 0. An empty list makes the int modulo
            // throw DivideByZeroException.
            m_CurrentSceneIndex = (m_CurrentSceneIndex + 1) % m_SceneList.Count;
            LoadCurrentIndexedScene();
        }

        public void LoadCurrentIndexedScene()
        {
            SceneManager.LoadScene(m_SceneList[m_CurrentSceneIndex]);
            HideMenus();
        }

        public void SetCurrentSceneIndex(int newIndex)
        {
            // Out-of-range indices are ignored and the current index stays.
            if (newIndex < 0 || newIndex >= m_SceneList.Count) return;
            m_CurrentSceneIndex = newIndex;
        }

        public void LevelSucceeded()
        {            
            // Set before the menu coroutine starts, so CheckLevelState does not fire again during
            // the 3 second delay.
            m_LevelFinished  = true;
            StartCoroutine(ShowMenuWithDelay(m_LevelFinishedMenu, 3f));
        }

        public void LevelFailed()
        {
            m_LevelFinished = true;
            StartCoroutine(ShowMenuWithDelay(m_LevelFailedMenu, 0f));
        }

        private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            m_ActiveSceneName = SceneManager.GetActiveScene().name;
            
            // Each load, the title included, clears the finished flag and hides both menus.
            m_LevelFinished = false;
            HideMenus();
        }

        private IEnumerator ShowMenuWithDelay(GameObject menu, float delay)
        {
            yield return new WaitForSeconds(delay);

            menu.SetActive(true);
        }

        private void HideMenus()
        {
            m_LevelFailedMenu.SetActive(false);
            m_LevelFinishedMenu.SetActive(false);
        }

        private void CheckLevelState()
        {
            // Success is checked first, so clearing the last atom counts as a win even when the
            // gun is empty.
            if (!m_LevelFinished && m_ActiveSceneName != m_TitleScene)
            {
                if (LevelStates.ActiveAtoms <= 0)
                {
                    LevelSucceeded();
                }
                else if (!LevelStates.GunActive && LevelStates.ActiveBullets <= 0)
                {
                    // Failure needs both an empty gun and no bullets in flight, so a last shot
                    // still travelling can win the level.
                    LevelFailed();
                }
            }
        }

        public void Quit()
        {
            Application.Quit();
        }

        // Update is called once per frame
        void Update()
        {
            CheckLevelState();

            bool shift = false;
            if (Input.GetKey(KeyCode.LeftShift))
            {
                shift = true;
            }

            if (shift == true)
            {
                // Holding Left Shift and pressing digit i loads list element i at once.
                for (int i = 1; i < m_SceneList.Count; i++)
                {
                    if (Input.GetKeyDown(i.ToString()))
                    {
                        SetCurrentSceneIndex(i);
                        LoadCurrentIndexedScene();
                    }
                }
            }
        }
    }
} // namespace Photon.Levels 
