using System;

/// <summary>
/// The store's unified receipt JSON; only Payload, the platform receipt, is sent for validation.
/// </summary>
[Serializable]
public class IAPStoreReceiptJson
{
    public string Payload;
}
