using UnityEngine;
using System;

/// <summary>
/// 상점 아이템 데이터 구조
/// </summary>
[Serializable]
public class StoreIAPData
{

    #region public member data

    public int type;            //아이템 타입
    public int type_id;         //아이템 타입별 ID
    public string google;              //안드로이드 상품 ID
    public string apple;               //아이폰 상품 ID
    public string google_plus;         //안드로이드 상품 ID +
    public string apple_plus;          //아이폰 상품 ID +
    public string price_kr;            //가격 KR
    public string price_en;            //가격 EN
    public int mail;            //우편으로 보낼지
    public int open;            //오픈 여부
    public int season2reward; //신규 튜토리얼 보상앱 여부

    #endregion

    /// <summary>
    /// Returns the product id used for purchase lookup. With the flag as set, the result is always
    /// google.
    /// </summary>
    public string GetProductID()
    {
        bool isUseGoogleIAP = true;
        return isUseGoogleIAP ?
                    google : google_plus;
    }

    /// <summary>
    /// All eleven keys are read. The int fields need boxed ints, so a value stored as the string
    /// "1" throws on unboxing.
    /// </summary>
    public static StoreIAPData LoadFromPlist(PList plist)
    {
        var data = new StoreIAPData();
        data.type = (int)plist["type"];
        data.type_id = (int)plist["type_id"];
        data.google = (string)plist["google"];
        data.apple = (string)plist["apple"];
        data.google_plus = (string)plist["google_plus"];
        data.apple_plus = (string)plist["apple_plus"];
        data.price_kr = (string)plist["price_kr"];
        data.price_en = (string)plist["price_en"];
        data.mail = (int)plist["mail"];
        data.open = (int)plist["open"];
        data.season2reward = (int)plist["season2reward"];
        return data;
    }
}
