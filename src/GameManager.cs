using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public GameObject gameOverPanel;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// ItemsManager calls this every frame while the player stays hit without keys, so it only
    /// shows the panel.
    /// </summary>
    public void GameOver()
    {
        gameOverPanel.SetActive(true);
    }
}
