using SPASProtocol;
using SPASUnity;
using PelbeLor.Library;
using SPASUnity.Networks;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SPASUnityExample : MonoBehaviour
{
    public string ServiceID;
    public string ServiceSecret;
    private bool m_isStartExample = false;

    public void Coupon()
    {
        SPASUnityManager.Instance.CouponUse("test_coupon", delegate (RewardResultInfo rewardResult) {
        }, delegate (RequestErrorType error) {
        });
    }

    public void Example()
    {
        this.Service();
        this.Coupon();
        this.User();
        this.Purchase();
        this.Post();
        this.Ranking();
        this.Log();
    }

    public void Log()
    {
        SPASUnityManager.Instance.LogCurrency("gold", 100L, 100L, "미션", "1", string.Empty, delegate {
        }, delegate (RequestErrorType error) {
        });
        SPASUnityManager.Instance.LogCustom("reincarnation", "1", string.Empty, string.Empty, string.Empty, delegate {
        }, delegate (RequestErrorType error) {
        });
    }

    public void Post()
    {
        SPASUnityManager.Instance.PostList(delegate (List<PostInfo> postList) {
            if (0 < postList.Count)
            {
                SPASUnityManager.Instance.PostReceive(postList.ConvertAll<long>(delegate (PostInfo x) {
                    return x.PostID;
                }), delegate (List<RewardResultInfo> rewardList) {
                }, delegate (RequestErrorType error) {
                });
            }
        }, delegate (RequestErrorType error) {
        });
    }

    public void Purchase()
    {
        SPASUnityManager.Instance.PurchaseReady(PurchasePlatformType.SkuSkuGoogle, "com.PelbeLor.TestProduct", delegate (string developerPayload) {
            SPASUnityManager.Instance.PurchaseValidation(developerPayload, "com.PelbeLor.TestProduct", string.Empty, PurchasePlatformType.SkuSkuGoogle, "Editor", delegate {
            }, delegate (RequestErrorType error) {
            });
        }, delegate (RequestErrorType error) {
        });
        SPASUnityManager.Instance.PurchaseLog(delegate (List<PurchaseLogInfo> purchaseLogList) {
        }, delegate (RequestErrorType error) {
        });
    }

    public void Ranking()
    {
        SPASUnityManager.Instance.RankingMatchDataSave("petwar", string.Empty, 1001.0, delegate {
        }, delegate (RequestErrorType error) {
        });
    }

    public void Service()
    {
        SPASUnityManager.Instance.ServerTime(delegate (DateTime serverTime) {
        }, delegate (RequestErrorType error) {
        });
        SPASUnityManager.Instance.ServiceStatus(MarketType.Editor, delegate (ServiceStatusInfo serviceStatus) {
        }, delegate (RequestErrorType error) {
        });
    }

    private void Start()
    {
        PlayerPrefs.DeleteAll();
        SPASUnityManager.Initialize(this.ServiceID, this.ServiceSecret);
        SPASUnityManager.Instance.SetTracking(SystemInfo.deviceUniqueIdentifier, MarketType.Editor, DevicePlatformType.Editor, "Editor", "0.0.0");
        SPASUnityManager.Instance.StartService();
    }

    private void Update()
    {
        if (!this.m_isStartExample && SPASUnityManager.Instance.IsEnableService())
        {
            this.m_isStartExample = true;
            this.Example();
        }
    }

    public void User()
    {
        SPASUnityManager.Instance.UserDataSave("test_encoded_data", delegate {
        }, delegate (RequestErrorType error) {
        });
        SPASUnityManager.Instance.UserDataLoad(delegate (string userData) {
        }, delegate (RequestErrorType error) {
        });
        SPASUnityManager.Instance.UserDataGenerateMoveKey("move_encoded_data", delegate (string moveKey) {
            SPASUnityManager.Instance.UserDataLoadMoveKey(moveKey, delegate (string userData) {
            }, delegate (RequestErrorType error) {
            });
        }, delegate (RequestErrorType error) {
        });
        SPASUnityManager.Instance.UserNicknameChange("test_nickname", delegate {
        }, delegate (RequestErrorType error) {
        });
        SPASUnityManager.Instance.UserPublicDataSave("test_key", "test_encoded_data", delegate {
        }, delegate (RequestErrorType error) {
        });
        SPASUnityManager.Instance.UserPublicDataLoad("test_key", delegate (string userPublicData) {
        }, delegate (RequestErrorType error) {
        });
        SPASUnityManager.Instance.UserPublicData("test_key", new List<string> { "6be9048d-2286-417b-86fa-36822f924922", "c258f120-ac88-48fe-960e-d77247574c83" }, delegate (List<UserPublicDataInfo> userPublicDataList) {
        }, delegate (RequestErrorType error) {
        });
    }
}
