/// <summary>
/// Holds one content line of a store package, filled by LoadFromPlist. The integer columns and the
/// double reward_count must be boxed as exactly those types, or the casts throw.
/// </summary>
public class StorePackageContentData
{
    #region public member data

    public int give_type;
    public int give_value;
    public int reward_type;
    public int reward_product;
    public double reward_count;
    public int mail;

    #endregion

    public static StorePackageContentData LoadFromPlist( PList plist )
    {
        var data = new StorePackageContentData();
        data.give_type = (int) plist[ "give_type" ];
        data.give_value = (int) plist[ "give_value" ];
        data.reward_type = (int) plist[ "reward_type" ];
        data.reward_product = (int) plist[ "reward_product" ];
        data.reward_count = (double) plist[ "reward_count" ];
        data.mail = (int) plist[ "mail" ];
        return data;
    }
}
