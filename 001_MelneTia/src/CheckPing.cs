/*
 * Drives a status bar that shows the clock, the battery and network bars, and also measures
 * connection latency. OnEnable draws the clock and battery at once. Update then redraws the clock
 * every 5 s and the battery every 2 s, and switches between the Wi-Fi and mobile bar groups to
 * match reachability. Check is a coroutine that pings ip in a loop, averages each batch of five
 * replies, and lights one bar. It sets timeOut and ends when the connection looks lost. Its
 * counters are static and shared with other code, and OnDisable stops it.
 */
using System.Collections;
using System.Collections.Generic;
using R_Tools;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


public class CheckPing : MonoBehaviour
{
    private UnityEngine.Transform wifi;
    private UnityEngine.Transform flow;
    /// <summary>
    /// Filled from the first three children of Wifi. In Check, index 0 is lit for an average of 400
    /// ms or more, index 1 for 200–399 ms and index 2 for under 200 ms.
    /// </summary>
    private UnityEngine.UI.Image[] wifiSignal = new UnityEngine.UI.Image[3];

    private UnityEngine.UI.Image[] flowSignal = new UnityEngine.UI.Image[3];
    private UnityEngine.UI.Image fillImage;

    private UnityEngine.UI.Image boltImg;
    UnityEngine.GameObject gps;
    private UnityEngine.UI.Text time;
    /// <summary>
    /// Points at wifiSignal or flowSignal, whichever group is shown. It stays null until
    /// ChangeSignal sees a LAN or carrier connection, and Check leaves the bars alone while it is
    /// null.
    /// </summary>
    private UnityEngine.UI.Image[] signal;
    private float timeInterval;
    private float powerInterval;
    private bool connect = true;
    private float connectTime;
    private bool tips = false;

    public static string ip = "203.0.113.10";

    /// <summary>
    /// Static, so samples are shared by every instance. It holds reply times only, because pings
    /// with no reply are never added, and it is cleared after each batch of five.
    /// </summary>
    private static List<int> pingList = new List<int>();
    /// <summary>
    /// Counts consecutive batches that averaged 500 ms or more. Two in a row end Check.
    /// </summary>
    private static int slowCount = 0;


    void Awake()
    {
        GetComponent();
    }

    /// <summary>
    /// Awake calls this before OnEnable, so the fields are set before GetTime and GetBattery use
    /// them. Wifi and Flow each need at least three child Images.
    /// </summary>
    private void GetComponent()
    {
        wifi = Framework.Util.Get("Transform", gameObject, "Wifi") as Transform;
        flow = Framework.Util.Get("Transform", gameObject, "Flow") as Transform;

        for (int i = 0; i < 3; i++)
        {
            wifiSignal[i] = wifi.GetChild(i).GetComponent("Image") as Image;
            flowSignal[i] = flow.GetChild(i).GetComponent("Image") as Image;
        }

        fillImage = (Framework.Util.Get("Transform", gameObject, "Power/Image/fillImage") as Transform).GetComponent<Image>();
        boltImg = (Framework.Util.Get("Transform", gameObject, "Power/Image/boltImg") as Transform).GetComponent<Image>();
        gps = Framework.Util.Get("Component", gameObject, "GPS").gameObject;
        gps.SetActive(false);
        boltImg.gameObject.SetActive(false );
        Debuger.Log(gps.name);
        time = Framework.Util.Get("Text", gameObject, "Time") as Text;
    }

    private static bool slow = false;

    /// <summary>
    /// Set when a ping gets no reply after three pings have passed 3 s. A later batch averaging
    /// under 400 ms clears it and closes UILoading.
    /// </summary>
    private static bool delay = false;

    /// <summary>
    /// Counts pings that took 3 s or longer, at most one count per ping.
    /// </summary>
    private static int delayCount = 0;

    private static float timer;
    public static bool timeOut;
    /// <summary>
    /// Set true when Check starts and set false only in OnDisable.
    /// </summary>
    public static bool checking = false;

    private void OnEnable()
    {
        // Zeroing the intervals and refreshing at once means the bar is correct on its first frame
        // rather than after 2–5 s.
        timeInterval = 0f;
        powerInterval = 0f;
        GetTime();
        GetBattery();
    }

    void Update()
    {
        timeInterval += Time.deltaTime;
        // GetTime resets timeInterval itself, so the 5 s period restarts from each refresh.
        if (timeInterval >= 5f)
            GetTime();

        powerInterval += Time.deltaTime;
        if (powerInterval >= 2f)
            GetBattery();

        ChangeSignal();
    }





    /// <summary>
    /// Returns early when the right group is already shown. With no reachability, the previous
    /// group simply stays visible.
    /// </summary>
    private void ChangeSignal()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
     {
            if (signal == flowSignal) return;

            wifi.gameObject.SetActive(false);
            flow.gameObject.SetActive(true);
            signal = flowSignal;
        }
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            if (signal == wifiSignal) return;

            wifi.gameObject.SetActive(true);
            flow.gameObject.SetActive(false);
            signal = wifiSignal;
        }
    }

    private void GetGPS()
    {
        gps.SetActive(false);
    }

    private void GetTime()
    {

        // 24-hour format, so 14:05 appears rather than 2:05.
        time.text = System.DateTime.Now.ToString("HH:mm");
        timeInterval = 0f;
    }

    private void GetBattery()
    {
        // A 0–1 fraction that is used directly as the fill amount, so 0.45 fills 45%.
        float power = SystemInfo.batteryLevel;

        if (SystemInfo.batteryStatus == BatteryStatus.Charging)
        {
            if (!boltImg.gameObject.activeSelf)
                boltImg.gameObject.SetActive(true);
        }
        else
        {
            if (boltImg.gameObject.activeSelf)
                boltImg.gameObject.SetActive(false);
        }
        fillImage.fillAmount = power;

        powerInterval = 0f;
    }

    /// <summary>
    /// Starts from cleared counters each time it is started.
    /// </summary>
    public IEnumerator Check()
    {
        slowCount = 0;
        delay = false;
        slow = false;
        delayCount = 0;
        checking = true ;
        while (true)
        {
            Ping ping = new Ping(ip);
            timer = 0;
            timeOut = false;
            bool counted = false;
            while (!ping.isDone)
            {
                timer += Time.deltaTime;
                yield return null;

                // Example: a ping answered after 5 s adds one to delayCount, not one per frame.
                if (timer >= 3f && !counted)
                {
                    delayCount++;
                    counted = true;
                    Debuger.Log("delaycount"+ delayCount);
                }
                // After 8 s without completion the check gives up for good, and timeOut tells
                // callers why it ended.
                if (timer >= 8f)

                {

                    Debuger.Log("ping没有回");
                    timeOut = true;
                    yield break;
                }

            }

            if (ping.isDone && !timeOut)
                if (ping.time == -1)//超时
                {
                    Debuger.Log(timer);
                    if (delayCount >= 3)
                    {
                        Debuger.Log("ping超时了");
                        delay = true;
                    }
                    continue;

                }
                else
                {
                    pingList.Add(ping.time);
                    // The batch average is integer division. Example: 150, 180, 220, 250 and 300
                    // ms sum to 1100, giving an average of 220, which lights signal[1].
                    if (pingList.Count >= 5)
                    {
                        int num = 0;
                        foreach (int item in pingList)
                        {
                            num += item;

                        }

                        // Bars change only while the UISignal page is open, once ChangeSignal
                        // has seen Wi-Fi or mobile data.
                        if (this.signal != null && TTUIPageManager.GetInstance().GetAllPages().ContainsKey("UISignal") && TTUIPageManager.GetInstance().GetAllPages()["UISignal"].isActive())
                        {
                            // Hides all three bars first, so exactly one stays lit.
                            foreach (var item in this.signal)
                            {
                                item.gameObject.SetActive(false);
                            }
                            if (num / pingList.Count >= 400)
                            {
                                this.signal[0].gameObject.SetActive(true);

                            }

                            if (num / pingList.Count >= 200 && num / pingList.Count < 400)
                            {
                                this.signal[1].gameObject.SetActive(true);

                                if (delay)
                                {
                                    TTUIPageManager.GetInstance().ClosePage("UILoading");
                                    delay = false;
                                    delayCount = 0;

                                }

                            }
                            if (num / pingList.Count < 200)
                            {
                                this.signal[2].gameObject.SetActive(true);
                                if (delay)
                                {
                                    TTUIPageManager.GetInstance().ClosePage("UILoading");
                                    delay = false;
                                    delayCount = 0;

                                }

                            }
                        }



                        // Checked when the batch averages or its latest sample is 500 ms or more, or a
                        // slow batch came before; a batch averaging under 500 clears the slow state.
                        if (pingList[pingList.Count - 1] >= 500 || (slow && pingList[pingList.Count - 1] < 500) || num / pingList.Count >= 500)
                        {

                            // Example: a batch averaging 600 ms makes slowCount 1 and sets slow.
                            // If the next batch averages 550 ms, slowCount becomes 2, timeOut is
                            // set and the coroutine ends.
                            if (num / pingList.Count >= 500)
                            {

                                slowCount++;
                                if (slowCount >= 2)
                                {
                                    Debuger.Log("Ping平均值大于500");
                                    timeOut = true;
                                    yield break;
                                }

                                slow = true;

                            }
                            // One batch under 500 ms clears the whole slow streak and the delay
                            // count.
                            if (num / pingList.Count < 500)
                            {
                                slowCount = 0;
                                delayCount = 0;
                                slow = false;

                            }

                        }
                    }
                    // Clearing here starts every batch with fresh samples instead of a rolling
                    // window.
                    if (pingList.Count >= 5)
                    {
                        pingList.Clear();
                    }
                }
            // Each cycle lasts at least 4 s from the ping's start. A reply after 1.2 s waits
            // another 2.8 s, and a reply after 5 s waits no longer.
            while (timer < 4f)
            {
                timer += Time.deltaTime;
                yield return null;
            }
        }
    }

    private void OnDisable()
    {
        // Stops Check along with any other coroutine on this component. timeOut keeps its last
        // value.
        StopAllCoroutines();
        checking = false;
    }

}
