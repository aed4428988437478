/*
 * Waits one second after the scene loads, then reacts to the first press of any of five Rewired
 * actions on the "Player" player. It shows a loading message with a typewriter replay, then quits
 * the application when isStart is false or loads the Main scene when it is true. Start also caps
 * the frame rate and locks and hides the cursor.
 */
using UnityEngine;
using Rewired;
using TMPro;
using UnityEngine.SceneManagement;

public class ExitGame : MonoBehaviour
{
    [SerializeField] private bool isStart;
    [SerializeField] private TextMeshProUGUI loadingText;
    private bool pressed = false;
    private float timeBeforeAction = 1f;
    // Start is called before the first frame update
    void Start()
    {
        Application.targetFrameRate = 60;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible= false;
    }

    // Update is called once per frame
    void Update()
    {
        // pressed latches after the first accepted press, so later presses do nothing.
        if (pressed) { return; }
        if (timeBeforeAction > 0f)
        {
            timeBeforeAction -= Time.deltaTime;
            return;
        }
        Player player = ReInput.players.GetPlayer("Player");
        if (player.GetButtonDown("Interact") || player.GetButtonDown("ShowBag") || player.GetButtonDown("Pickup") || player.GetButtonDown("Sweep") || player.GetButtonDown("Shuffle"))
        {
            pressed = true;
            loadingText.text = "L O A D I N G . . .";
            loadingText.GetComponent<TMPro.Examples.TeleType>().Replay();
            if (!isStart){ Application.Quit();}
            if (isStart) { SceneManager.LoadSceneAsync("Main", LoadSceneMode.Single);  }
        }
    }
}
