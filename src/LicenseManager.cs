/*
 * Persistent singleton that owns a LicenseBase, authorizes it in Awake, and forwards license
 * requests and messages to it. IsAuthorized reports true when no LicenseBase exists.
 */
using UnityEngine;

public class LicenseManager : MonoBehaviour
{
    private LicenseBase licenseBase;
    private static LicenseManager instance = null;
    public static LicenseManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject gameObject = new GameObject();
                // AddComponent runs Awake, which also assigns instance and initializes the
                // license, before the object's name is set.
                instance = gameObject.AddComponent<LicenseManager>();
				gameObject.name = "[" + instance.GetType() + "]";
            }
            return instance;
        }
    }

    public Platform platform { get; private set; }

    public bool IsAuthorized
    {
        get
        {
            return licenseBase == null ? true : licenseBase.IsAuthorized;
        }
    }

    void Awake()
    {
        instance = this;
        platform = Platform.None;
        // The object is kept across scene loads.
        DontDestroyOnLoad(gameObject);
        Init();
    }

    private void Init()
    {
        licenseBase = new LicenseBase();
        licenseBase.GetLicense(null);
    }

    public void GetLicense(object obj)
    {
        if (licenseBase != null)
            licenseBase.GetLicense(obj);
    }

    public void ReceiveMessage(string msg)
    {
        if (licenseBase != null)
            licenseBase.ReceiveMessage(msg);
    }
}
