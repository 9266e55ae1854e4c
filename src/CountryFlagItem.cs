using UnityEngine;

/**
 * Item In grid
 */

public class CountryFlagItem : MonoBehaviour
{
    private UILabel countryNameLabel;
    private UISprite countryFlagSprite;
    private int index;
    private string countryCode;

    void Awake()
    {
        countryNameLabel = this.transform.Search("CountryNameLabel").GetComponent<UILabel>();
        countryFlagSprite = this.transform.Search("CountryFlagSprite").GetComponent<UISprite>();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    ///<summary>
    ///@param countryName : Country Name
    ///@param countryCode : Country Code
    ///@param countryFlagSpriteName : Sprite Name of Flag
    ///</summary>
    public void setData(int index, string countryName, string countryCode, string countryFlagSpriteName)
    {
        this.index = index;
        this.countryCode = countryCode;
        countryNameLabel.text = countryName;
        countryFlagSprite.spriteName = countryFlagSpriteName;
    }

    public void OnClick()
    {
        GM.DebugLog(string.Format("CountryFlag OnClick name = {0}",countryNameLabel.text));
        // Passes the code, not the shown name, to the loader for the object named "FlagLoader".
        CountryFlagLoader loader = GameObject.Find("FlagLoader").GetComponent<CountryFlagLoader>();
        loader.flagSelected(countryCode);
    }
}
