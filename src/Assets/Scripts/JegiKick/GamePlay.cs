/*
 * Runs one JegiKick round and tracks lives, score, combo and kick count. Each frame, Update checks
 * whether an active kick is within 50 units of the Jegi and whether the Jegi has dropped below y =
 * -480. A hit scores, spawns a floating Score popup and relaunches the Jegi. A drop stops the
 * checks, tells the Jegi it failed and calls LoseLife. After one second, LoseLife either resets
 * positions or switches GameManager to Result. GameManager calls GameStart when the game enters
 * Play.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JegiKick
{
    public class GamePlay : MonoBehaviour
    {
        public TextMeshProUGUI scoreText;
        public GameObject[] hearts;
        public Character character;
        public Jegi jegi;
        public Transform scoreParent;
        public GameObject[] joystickButtons;
        /// <summary>
        /// GameStart sets this back to 3, and each entry in hearts is shown or hidden to match.
        /// </summary>
        private int life = 3;
        private int score = 0;
        private int combo = 0;
        private int maxCombo = 0;
        private int kickCount = 0;
        private bool isPlaying = false;

        [SerializeField]
        private GameObject scorePrefab;
        
        void Start()
        {
            // joystickButtons active false if platform is windows or linux or mac
            
            if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.LinuxPlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                // On desktop players the touch buttons are hidden; in other runtimes they keep
                // their scene state.
                foreach(var joystickButton in joystickButtons)
                {
                    joystickButton.SetActive(false);
                }
            }
        }

        public void GameStart()
        {
            score = 0;
            combo = 0;
            kickCount = 0;
            maxCombo = 0;
            scoreText.text = "0";
            for(int i=0;i<hearts.Length;i++)
            {
                hearts[i].SetActive(true);
            }
            life = 3;
            // Removes score popups left over from the previous round.
            foreach (Transform child in scoreParent)
            {
                Destroy(child.gameObject);
            }
            jegi.ResetPosition();
            character.OnReset();
            isPlaying = true;
        }

        public void AddScore()
        {
            combo++;
            maxCombo = Mathf.Max(maxCombo, combo);
            // Each hit is worth 10 times the current combo: 10, then 20, then 30, so three hits in
            // a row total 60.
            int _score = 10 + (combo-1) * 10;
            score += _score;
            // "N0" prints the number with no decimals and culture group separators.
            scoreText.text = score.ToString("N0");

            // Parented under scoreParent so GameStart can clear the popups. The position is then
            // overwritten in anchored units, 400 above the character.
            GameObject scoreObj = Instantiate(scorePrefab, character.transform.position, Quaternion.identity, scoreParent);
            RectTransform scoreRect = scoreObj.GetComponent<RectTransform>();
            Vector2 spawnPos = character.GetComponent<RectTransform>().anchoredPosition + new Vector2(0f, 400f);
            scoreRect.anchoredPosition = spawnPos;
            scoreObj.GetComponent<Score>().SetScore(_score);
        }

        public void ResetCombo()
        {
            combo = 0;
        }

        public void LoseLife()
        {
            life--;
            // With 3 lives, the first loss hides hearts[2] and the third hides hearts[0], which
            // also ends the game.
            if (life >= 0)
            {
                hearts[life].SetActive(false);
                ResetCombo();
            }
            ResetCombo();
            if (life <= 0)
            {
                Debug.Log("Game Over");
                // Invoke finds the method by its name string and calls it after one second,
                // leaving time to show the drop.
                Invoke("GameOver", 1.0f);
            }
            else
            {
                Invoke("OnReset", 1.0f);
            }
        }

        private void GameOver()
        {
            GameManager.instance.setState(GameManager.GameState.Result);
        }

        public void OnJegiKickSuccess()
        {
            AddScore();
            jegi.Kick();
            kickCount++;
        }

        void Update()
        {
            if(!isPlaying)
                return;

            if (Input.GetKeyDown(KeyCode.Space))
            {
                character.PlayKickAnimation();
            }

            // Clearing IsKicking after a hit means one kick can score only once.
            if (character.IsKicking)
            {
                if (Vector2.Distance(jegi.GetComponent<RectTransform>().anchoredPosition, character.GetComponent<RectTransform>().anchoredPosition) <= 50f)
                {
                    OnJegiKickSuccess();
                    character.IsKicking = false;
                }
            }

            
            // Setting isPlaying to false first makes the drop count once, until OnReset turns play
            // back on.
            if( jegi.GetComponent<RectTransform>().anchoredPosition.y < -480f)
            {
                isPlaying = false;
                jegi.OnKickFail();
                LoseLife();
            }
        }

        /// <summary>
        /// Reached through Invoke after a lost life; the Jegi restarts from its start position.
        /// </summary>
        private void OnReset()
        {
            jegi.ResetPosition();
            character.OnReset();
            isPlaying = true;
        }

        public int GetScore()
        {
            return score;
        }

        public int GetMaxCombo()
        {
            return maxCombo;
        }

        public int GetKickCount()
        {
            return kickCount;
        }

        public void OnRestartButton()
        {
            // Restarts the round in place without leaving the Play state.
            GameStart();
        }
    }
}
