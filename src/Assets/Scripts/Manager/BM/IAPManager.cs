using SPASProtocol;
using SPASUnity;
using PelbeLor.Library;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : TMonoSingleton<IAPManager>, IStoreListener
{
    private ConfigurationBuilder m_builder;
    private List<PurchasingData> m_purchasingDataList;
    private Action m_initlaizedEvent;
    private IStoreController m_storeController;
    private IExtensionProvider m_extensionProvider;

    Action<bool, PurchaseEventArgs, string> m_currentCallback;


    [Serializable]
    public class ValidationRequestInfo
    {
        public int id;
        public int iapId;
        public bool isProduct;
        public string developerPayload;
        public string productId;
        public string receipt;
        public PurchasePlatformType purchasePlatformType;
        public string region;
    }

    public struct PurchasingData
    {
        public string productId;
        public ProductType type;
    }

    private const string purchaseValidationRequestKeyString = "PurchaseValidationRequestKeyString";

    public override void Initialize()
    {
    }

    public void SetProducts(List<PurchasingData> purchasingDataList)
    {
        m_purchasingDataList = purchasingDataList;
        m_storeController = null;

        unityPurchasingInitialize();
    }
    
    void unityPurchasingInitialize()
    {
        if (null == m_storeController)
        {
            m_builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        }

        for (int i = 0; i < m_purchasingDataList.Count; ++i)
        {
            m_builder.AddProduct(m_purchasingDataList[i].productId, m_purchasingDataList[i].type);
        }
        UnityPurchasing.Initialize(this, m_builder);
    }

    public void Reinitialize(Action taskDone)
    {
        m_initlaizedEvent = taskDone;

        if (null == m_storeController)
        {
            m_builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        }

        for (int i = 0; i < m_purchasingDataList.Count; ++i)
        {
            m_builder.AddProduct(m_purchasingDataList[i].productId, ProductType.Consumable);
        }

        UnityPurchasing.Initialize(this, m_builder);
    }

    public override void Destroy()
    {

    }

    #region LISTENER
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_storeController = controller;
        m_extensionProvider = extensions;

        if (null != m_initlaizedEvent)
        {
            m_initlaizedEvent();
            m_initlaizedEvent = null;
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        if (UIIndicator.IsEnable())
            UIIndicator.Display(false);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEventArgs)
    {
        if (null != m_currentCallback)
        {
            m_currentCallback(true, purchaseEventArgs, string.Empty);
            m_currentCallback = null;
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason purchaseFailureReason)
    {
        if (null != m_currentCallback)
        {
            m_currentCallback(false, null, purchaseFailureReason.ToString());
            m_currentCallback = null;
        }
    }
    #endregion

    #region PUBLIC METHODS
    public bool IsInitialized()
    {
        return m_storeController != null && m_extensionProvider != null;
    }

    public ProductMetadata GetMetaData(string id)
    {
        if (IsInitialized())
        {
            if (m_storeController.products.WithID(id) != null)
                return m_storeController.products.WithID(id).metadata;
            else
                return null;
        }
        else return null;
    }

    public void Purchase(string id, string payload, Action<bool, PurchaseEventArgs, string> callback)
    {
        m_currentCallback = callback;

        if (!IsInitialized())
        {
            m_currentCallback(false, null, "kStoreIsNotInitialized");
            return;
        }

        Product product = m_storeController.products.WithID(id);

        if (product != null)
        {
            if (product.availableToPurchase)
            {
                m_storeController.InitiatePurchase(product, payload);
            }
            else
            {
                m_currentCallback(false, null, "kIsNotAvailableToPurchase");
            }
        }
        else
        {
            m_currentCallback(false, null, "kProductIDIsInvalid");
        }
    }

    public void SavePriceString(string id, string priceString)
    {
        PlayerPrefs.SetString(string.Format("pricestring_{0}", id), priceString);
    }

    public string LoadPriceString(string id, StoreIAPData iapData)
    {
        string saveKey = string.Format("pricestring_{0}", id);

        if (PlayerPrefs.HasKey(saveKey))
        {
            return PlayerPrefs.GetString(saveKey);
        }
        else
        {
            if (null != LogicDataManager.Instance && null != LogicDataManager.Instance.StringBagStorage
                && LogicDataManager.Instance.StringBagStorage.CurrentSupportedLanguage == SupportLanguage.kKorean)
                return iapData.price_kr;
            else
                return iapData.price_en;
        }
    }

    public void IAPReadyRequest(int id, bool isProduct, int iapDataId, Action<bool, PurchaseEventArgs, string> callback)
    {
        checkAndPurchaseRequest(() =>
        {
            PurchasePlatformType platformType = PurchasePlatformType.Android;
#if UNITY_IPHONE
            platformType = PurchasePlatformType.iOS;
#endif

            var data = LogicDataManager.Instance.StoreIAPDataStorage.StoreIAPDataDict[iapDataId];

            string productId = platformType == PurchasePlatformType.iOS ? data.apple : data.google;

            SPASUnityManager.Instance.PurchaseReady(platformType, productId, (developerPayload) =>
            {
                Purchase(productId, developerPayload, (result, purchaseEventArgs, error) =>
                {
                    if (result)
                    {
                        var validationInfo = new ValidationRequestInfo();
                        validationInfo.id = id;
                        validationInfo.iapId = iapDataId;
                        validationInfo.isProduct = isProduct;
                        validationInfo.developerPayload = developerPayload;
                        validationInfo.productId = productId;
                        validationInfo.receipt = purchaseEventArgs.purchasedProduct.receipt;
                        validationInfo.purchasePlatformType = platformType;
                        validationInfo.region = ApplicationMain.CountryCode;

                        SaveValidationRequestMessage(validationInfo);

                        SPASUnityManager.Instance.PurchaseValidation(developerPayload, productId, purchaseEventArgs.purchasedProduct.receipt, platformType, ApplicationMain.CountryCode,
                            () =>
                            {
                                ClearValidationRequestMessage();
                                callback(true, purchaseEventArgs, error.ToString());

                                Product product = m_storeController.products.WithID(productId);
                                if (null != product)
                                {

                                    var price = data.price_kr;
                                    price = price.Replace("원", string.Empty);
                                    price = price.Replace(" ", string.Empty);
                                    price = price.Replace(",", string.Empty);

                                    double tempPrice = (double)product.metadata.localizedPrice;
                                    double.TryParse(price, out tempPrice);
                                    SPASIgaworksSupport.AdBrixPurchase(developerPayload, iapDataId.ToString(), productId, 
                                        tempPrice, 1, product.metadata.isoCurrencyCode);
                                    
                                    string eventName = AFInAppEvents.PURCHASE;
                                    Dictionary<string, string> eventValues = new Dictionary<string, string>();

                                    eventValues.Add(AFInAppEvents.CONTENT_ID, validationInfo.developerPayload);
                                    eventValues.Add(AFInAppEvents.CONTENT_TYPE, validationInfo.iapId.ToString());
                                    eventValues.Add(AFInAppEvents.REVENUE, product.metadata.localizedPrice.ToString());
                                    eventValues.Add(AFInAppEvents.CURRENCY, product.metadata.isoCurrencyCode);
                                    AppsFlyer.trackRichEvent(eventName, eventValues);
                                }
                            },
                            (error2) =>
                            {
                                callback(false, purchaseEventArgs, error2.ToString());
                            });
                    }
                    else
                    {
                        callback(result, purchaseEventArgs, error);
                    }
                });
            },
            (error) =>
            {
                callback(false, null, error.ToString());
            });
        });
    }

    private void checkAndPurchaseRequest(Action task)
    {
        if (!IsInitialized())
        {
            Reinitialize(task);
        }
        else if (null != task)
        {
            task();
        }
    }


    public ValidationRequestInfo GetValidationRequestMessage()
    {
        return PlayerPrefsSerializer.GetData<ValidationRequestInfo>(purchaseValidationRequestKeyString);
    }

    public void CheckValidationRequestInfo(ValidationRequestInfo info, Action<bool> result)
    {
        SPASUnityManager.Instance.PurchaseValidation(info.developerPayload, info.productId, info.receipt,
            info.purchasePlatformType, info.region,
            () =>
            {
                ClearValidationRequestMessage();
                result(true);

                Product product = m_storeController.products.WithID(info.productId);

                if (null != product)
                {
                    var data = LogicDataManager.Instance.StoreIAPDataStorage.StoreIAPDataDict[info.iapId];

                    var price = data.price_kr;
                    price = price.Replace("원", string.Empty);
                    price = price.Replace(" ", string.Empty);
                    price = price.Replace(",", string.Empty);
                    double tempPrice = (double)product.metadata.localizedPrice;
                    double.TryParse(price, out tempPrice);

                    SPASIgaworksSupport.AdBrixPurchase(info.developerPayload, info.iapId.ToString(), info.productId, 
                        tempPrice, 1, product.metadata.isoCurrencyCode);
                    string eventName = AFInAppEvents.PURCHASE;
                    Dictionary<string, string> eventValues = new Dictionary<string, string>();
                    eventValues.Add(AFInAppEvents.CONTENT_ID, info.developerPayload);
                    eventValues.Add(AFInAppEvents.CONTENT_TYPE, info.iapId.ToString());
                    eventValues.Add(AFInAppEvents.REVENUE, product.metadata.localizedPrice.ToString());
                    eventValues.Add(AFInAppEvents.CURRENCY, product.metadata.isoCurrencyCode);
                    AppsFlyer.trackRichEvent(eventName, eventValues);
                }
            },
            (error) =>
            {
                int errorCode = (int)error;
                if (errorCode == 400004 || errorCode == 400002 || errorCode == 400003 || errorCode == 400001
                    || errorCode == 200003 || errorCode == 200004 || errorCode == 200006 || errorCode == 200001
                    || errorCode == 200002 || errorCode == 200013 || errorCode == 200005 || errorCode == 200007
                    || errorCode == 200012 || errorCode == 200014 || errorCode == 200009 || errorCode == 200008
                    || errorCode == 200011 || errorCode == 200010 || errorCode == 200015)
                {
                    ClearValidationRequestMessage(); //결제의 의미가 없다.
                }
                result(false);
            });
    }

    public void SaveValidationRequestMessage(ValidationRequestInfo info)
    {
        PlayerPrefsSerializer.SetData(purchaseValidationRequestKeyString, info);
    }

    public void ClearValidationRequestMessage()
    {
        PlayerPrefsSerializer.DeleteKey(purchaseValidationRequestKeyString);
    }
    #endregion
}
