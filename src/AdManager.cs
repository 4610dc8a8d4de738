/*
 * At start-up, asks a remote check endpoint whether ads are enabled and creates a banner through
 * the Android plugin only if the reply says so. Start waits on CheckAdAvaibility. That coroutine
 * sends the app id with fixed device, time zone, model and version fields as a query string, waits
 * for the reply, then reads ad= and aid= tokens from it.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class AdManager : UnityEngine.MonoBehaviour
{
    private string checkAdUrl;
    
    private string appid;
    
    public AdManager()
    {
        this.checkAdUrl = "https://adcheck.example/cia.php";
        this.appid = "YOUR_APP_ID";
    }
    
    public virtual IEnumerator Start()
    {
        yield return this.StartCoroutine(this.CheckAdAvaibility());
    }
    
    private IEnumerator CheckAdAvaibility()
    {
        string device = UnityEngine.WWW.EscapeURL("test_device");
        string timezone = UnityEngine.WWW.EscapeURL("Asia/Beijing");
        string model = UnityEngine.WWW.EscapeURL("Android");
        string version = "1.1";
        string url = this.checkAdUrl + "?a=" + this.appid + "&d=" + device + "&s=" + timezone + "&m=" + model + "&v=" + version;
        UnityEngine.WWW www = new UnityEngine.WWW(url);
        yield return www;
        string retvalue = www.text;
        bool adEnabled = false;
        // This id is kept unless the reply carries an aid= token.
        string adid = GameConstants.KDefaultAdId;
        if (retvalue != null)
        {
            // A null separator array splits on any whitespace; empty entries from repeated spaces
            // match neither prefix and are skipped.
            string[] items = retvalue.Split((char[])null);
            for (int i = 0; i < items.Length; i = i + 1)
            {
                string item = items[i];
                if (item.StartsWith("ad="))
                {
                    // A value after ad= that is not a number makes int.Parse throw, which ends the
                    // coroutine before any banner is created.
                    int value = int.Parse(item.Substring(3, item.Length - 3));
                    if (value == 1)
                    {
                        adEnabled = true;
                    }
                }
                else if (item.StartsWith("aid="))
                {
                    adid = item.Substring(4, item.Length - 4);
                }
            }
        }
        if (adEnabled)
        {
            AndroidPlugin.CreateAdMobBanner(adid);
        }
    }
}
