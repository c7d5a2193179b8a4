using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingBar : MonoBehaviour
{

    public Image filledImage;
    public Text loadingNumber;
    public float speed = 0.4f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // At the default speed of 0.4 the bar fills in 2.5 seconds.
        filledImage.fillAmount += speed * Time.deltaTime;
        // Truncates, so 0.999 shows 99%.
        loadingNumber.text = ((int)(filledImage.fillAmount * 100)).ToString() + "%";
        if (filledImage.fillAmount >= 1f)
        {
            SceneManager.LoadScene(3);
        }
    }
}
