/// <summary>
/// Plain data holder with six public string fields and no methods or validation.
/// </summary>
public class GooglePurchaseTemplate
{
    public string orderId;
    public string packageName;
    public string SKU;
    public string developerPayload;
    public string originalJson;
    public string signature;
}
