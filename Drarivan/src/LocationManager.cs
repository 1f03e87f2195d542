/*
 * Gets the device position once through an Android helper class and exposes it as latitude,
 * longitude and a status. StartAcquiringLocation is a coroutine that resets the values, starts
 * native updates and polls the status once a second. LocationChanged and LocationUpdateFailed,
 * public methods taking a string, are what move the status out of ACQUIRING. After polling, the
 * coroutine stops updates and settles the final status. Callers can yield on IsCompleted, then
 * read the coordinates or hash them with GenerateLocationDataHash.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using Drarivan;

//位置情報管理クラス
public class LocationManager : Singleton<LocationManager> 
{
    //アクセス制限時間
    private const int time_out_secound = 30;

    /// <summary>
    /// NONE is the state before any request and after InitStatus; only ACQUIRING keeps the polling
    /// loops running.
    /// </summary>
    public enum STATUS
    {
        NONE = -1,
        ACQUIRING = 0,//　取得中
        TIME_OUT = 1,    // 取得タイムアウト
        FAILED = 2,         // 取得失敗
        COMPLETE = 3       // 取得完了
    }

    const float desiredAccuracyInMeters = 50f;
    [SerializeField]
    private double m_Latitude;
    [SerializeField]
    private double m_Longitude;

    [SerializeField]
    private STATUS m_CurrentStatus = STATUS.NONE;

    
    ///=============
    //　public 系
    ///=============
    public STATUS CurrentStatus { get {return m_CurrentStatus;} private set{ m_CurrentStatus = value; } }
    public double Latitude { get { return m_Latitude;} private  set{m_Latitude = value;}}
    public double Longitude { get { return m_Longitude;} private set{m_Longitude = value;}}

    public string GenerateLocationDataHash()
    {
        // Concatenates both values as formatted by the current culture, with no separator, then
        // hashes them; 35.5 and 139.7 hash the text "35.5139.7".
        return MD5.GenerateHash(Latitude.ToString() + Longitude.ToString());
    }

    public void InitStatus()
    {
        CurrentStatus = STATUS.NONE;
    }

    //位置情報取得スタート
    public IEnumerator StartAcquiringLocation()
    {
        // Clears old coordinates so a failed or timed-out run never leaves the previous position
        // readable.
        Latitude = 0d;
        Longitude = 0d;

        CurrentStatus = STATUS.ACQUIRING;

        //GPSが使用可能か確認
        if (!Input.location.isEnabledByUser)
        {
            Debug.LogError("LocationManger	Status	Disable");
            // The native helper is never started when location is disabled by the user.
            CurrentStatus = STATUS.FAILED;
            yield break;
        }

        Debug.Log("Location.Start");
        StartLocationUpdate();

        //取得する最大待ち時間(秒)
        int maxWait = time_out_secound;

        //取得が完了するまで最大30秒間待つ
        while(CurrentStatus == STATUS.ACQUIRING && maxWait > 0)
        {
            // Loops at most 30 times, one second each, ending early once a callback sets COMPLETE
            // or FAILED.
            yield return new WaitForSeconds(1.0f);
            --maxWait;
        }

        Debug.Log("Location.Stop status:" +Input.location.status);
        StopLocationUpdate();

        // Only the counter is checked, so a result that arrives during the final second is still
        // overwritten with TIME_OUT.
        if(maxWait < 1)
        {
            Debug.LogError("LocationManger	Status	TimeOut");
            CurrentStatus = STATUS.TIME_OUT;
            yield break;
        }

        if(CurrentStatus == STATUS.FAILED)
        {
            Debug.LogError("LocationManger	Status	Failed");
            yield break;
        }

        // Reached only when a callback already set COMPLETE before the wait ran out.
        CurrentStatus = STATUS.COMPLETE;
        Debug.Log("Latitude:" + Latitude.ToString() + ", Longitude:" + Longitude.ToString());
    }

    //状態を待つだけ
    public YieldInstruction IsCompleted()
    {
        // Runs on this object, so the returned Coroutine can be yielded by callers; with status
        // NONE it finishes at once.
        return StartCoroutine(WaitCompleteAcquringLocation());                
    }

    private IEnumerator WaitCompleteAcquringLocation()
    {
        while(CurrentStatus == STATUS.ACQUIRING)
        {
            yield return new WaitForSeconds(1.0f);
        }
    }

    protected override void Initialize() {

    }

    private void Start()
    {
        // Keeps the object across scene loads, so the status and coordinates survive a scene
        // change mid-request.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 返却された位置情報をパースし各項目をメンバへ保持する
    /// </summary>
    /// <param name="jsonString"></param>
    public void LocationChanged(string jsonString) {
        // lat and lon are parsed with the invariant culture. If either is missing or malformed,
        // the status is set to FAILED.
        if (jsonString == null) {
            // A null string changes nothing, so the status stays ACQUIRING until the timeout.
            return;
        }
        LocationDataModel model = JSONSerializer.Deserialize<LocationDataModel>(jsonString);

        double lat;
        double lon;
        if (model == null
            || !double.TryParse(model.lat, NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
            || !double.TryParse(model.lon, NumberStyles.Float, CultureInfo.InvariantCulture, out lon)) {
            // A missing object or an unparsable lat or lon both count as failure; the invariant
            // culture means "35.5" parses even on comma-decimal devices.
            Singleton<LocationManager>.I.CurrentStatus = STATUS.FAILED;
            return;
        }

        // Writes go through the singleton instance rather than this, so a call on another instance
        // still updates the shared state.
        Singleton<LocationManager>.I.Latitude = lat;
        Singleton<LocationManager>.I.Longitude =  lon;
        Singleton<LocationManager>.I.CurrentStatus = STATUS.COMPLETE;
    }

    /// <summary>
    /// 位置情報が取得できなかったときに呼ばれるメソッド
    /// </summary>
    /// <param name="jsonString"></param>
    public void LocationUpdateFailed(string jsonString) {
        Singleton<LocationManager>.I.CurrentStatus = STATUS.FAILED;
    }

    /// <summary>
    /// 位置情報取得開始
    /// </summary>
    public static void StartLocationUpdate() {
        // Outside release builds the native helper is not called, so acquisition can only end in
        // timeout unless a callback is invoked by hand.
        if (!Property.release)
        {
            return;
        }

        // The Java class name is built from the bundle identifier, so it must match the package
        // that contains AppHelper.
        AndroidJavaClass javaClass = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (javaClass != null)
        {
            javaClass.CallStatic("startLocationUpdate");
        }
    }

    /// <summary>
    /// 位置情報取得終了
    /// </summary>
    public static void StopLocationUpdate() {
        if (!Property.release)
        {
            return;
        }

        AndroidJavaClass javaClass = new AndroidJavaClass(Property.BundleIdentifier + ".AppHelper");
        if (javaClass != null)
        {
            javaClass.CallStatic("stopLocationUpdate");
        }
    }
}
