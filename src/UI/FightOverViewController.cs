/*
 * Shows the end-of-fight panel with a message chosen from the end condition or passed in directly.
 * Its restart button, wired once in Awake, reloads the scene at build index 0.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace BeastBreaker.UI
{
    public class FightOverViewController : MonoBehaviour {

        public TMP_Text endText;
        public Button restartButton;

        void Awake()
        {
            restartButton.onClick.AddListener(RestartFight);
        }

        void RestartFight()
        {
            SceneManager.LoadScene(0);
        }

        /// <summary>
        /// Activates the panel before writing the text, so the panel can start hidden; conditions
        /// without a case show a placeholder.
        /// </summary>
        public void EndFight(EndCondition endCondition)
        {
            gameObject.SetActive(true);

            switch (endCondition)
            {
                case EndCondition.AvatarDied:
                    endText.text = "You've been knocked out. You lose.";
                    break;
                case EndCondition.BeastFlee:
                    endText.text = "The beast has fled. You lose.";
                    break;
                case EndCondition.BeastDefeated:
                    endText.text = "You win!";
                    break;
                default:
                    endText.text = "????";
                    break;

            }
        }

        /// <summary>
        /// Same as above, but with text supplied by the caller.
        /// </summary>
        public void EndFight(string showText)
        {
            gameObject.SetActive(true);
            endText.text = showText;
        }
    }
}
