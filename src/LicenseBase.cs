/*
 * Default license check that authorizes on any GetLicense call and ignores messages; subclasses
 * can override both.
 */
using UnityEngine;

public class LicenseBase
{
    protected bool isAuthorized = false;
    public bool IsAuthorized
    {
        get
        {
            return isAuthorized;
        }
        protected set
        {
            isAuthorized = value;
        }
    }

    public virtual void GetLicense(object obj)
    {
        IsAuthorized = true;
    }

    public virtual void ReceiveMessage(string msg)
    {

    }
}
