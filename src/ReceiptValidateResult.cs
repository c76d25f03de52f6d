using System;

/// <summary>
/// The shop server's answer to a receipt validation. A purchase counts only when respond and
/// data.status are both 1.
/// </summary>
[Serializable]
public class ReceiptValidateResult
{
    public int respond;
    public ResultData data;

    [Serializable]
    public class ResultData
    {
        public int status;
        public string message;
        /// <summary>
        /// The store product id of the validated purchase.
        /// </summary>
        public string productId;
    }
}
