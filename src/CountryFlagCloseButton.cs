using UnityEngine;

public class CountryFlagCloseButton : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnClick()
    {
        // Needs an object named "FlagLoader" that has a CountryFlagLoader component in the scene.
        CountryFlagLoader loader = GameObject.Find("FlagLoader").GetComponent<CountryFlagLoader>();
        loader.showFlagDialog(false);
    }
}
