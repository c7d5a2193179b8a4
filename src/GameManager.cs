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
    /// ItemsManager calls this when the run ends: without enough keys, or when the revive bar runs
    /// out.
    /// </summary>
    public void GameOver()
    {
        gameOverPanel.SetActive(true);
    }
}
