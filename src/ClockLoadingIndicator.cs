/*
 * Shows a clock-shaped loading spinner. The first time ShowIndicator is asked to show, it creates
 * the prefab and finds its sprites; after that it only switches the prefab on or off. While it is
 * shown, Update turns both hands using the system clock.
 */
using UnityEngine;

public class ClockLoadingIndicator : MonoBehaviour
{
    private GameObject clockItem;
    private UISprite clock;
    private UISprite hourHands;
    private UISprite minHands;
    
    private bool show;
    void Awake()
    {
    }
    // Use this for initialization
    void Start()
    {
    }

    public void ShowIndicator(bool show)
    {
        // Hiding before the first show only stores the flag, because no prefab exists yet.
        if(show && !clockItem)
        {
             string prefab = "Prefabs/ClockLoadingIndicator";
             clockItem = Instantiate(Resources.Load(prefab), new Vector3(0.0f, 0.0f, 100000.0f), Quaternion.identity) as GameObject;
             clock = this.clockItem.transform.Search( "Clock" ).GetComponent<UISprite>();
             hourHands = this.clockItem.transform.Search( "HourHands" ).GetComponent<UISprite>();
             minHands = this.clockItem.transform.Search( "MinuteHands" ).GetComponent<UISprite>(); 
        }
        this.show = show;
        
        if(clockItem)
        {
            clockItem.SetActive(show);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(show)
        {
            System.DateTime now = System.DateTime.Now;
            // This is the fraction of a 12-second cycle. Example: at second 17 and 500 ms,
            // (5·1000+500)/12000 ≈ 0.458, which gives about −330°, so the hour hand turns once
            // every 6 s and the minute hand twice per second.
            float hour = (((now.Second % 12) * 1000) + now.Millisecond) / 12000.0f;
            float minute = now.Millisecond / 1000.0f;
            hourHands.gameObject.transform.rotation = Quaternion.Euler(0, 0, -360 * hour * 2.0f);
            minHands.gameObject.transform.rotation = Quaternion.Euler(0, 0, -360 * minute * 2.0f);
        }
    }
}
