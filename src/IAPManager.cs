/*
 * Connects the game to Unity IAP. Start registers the products with the standard purchasing
 * module, and Unity reports back through OnInitialized, which stores the controller and extension
 * provider in static fields shared by every instance. A purchase begins in BuyProductID, which
 * dims the shop and asks the controller to buy. The store then answers through ProcessPurchase or
 * OnPurchaseFailed, and both of them clear the dim. ProcessPurchase checks the receipt with
 * CrossPlatformValidator, grants the item through MainManager, shows a localized indicator and
 * reports Play Games achievements. Init must supply the MainManager before any purchase starts,
 * because the purchase paths dereference it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using GooglePlayGames;
using CodeStage.AntiCheat.ObscuredTypes;

public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Assigned only in Init; BuyProductID, ProcessPurchase and OnPurchaseFailed all use it without
    /// a null check.
    /// </summary>
    private MainManager main_manager;

    /// <summary>
    /// Store-independent IDs passed to AddProduct; ProcessPurchase compares the purchased
    /// definition.id against these with ordinal equality, so spelling and case must match exactly.
    /// </summary>
    public static string product_item_1 = "item_1";
    public static string product_item_2 = "item_2"; 

    public static string product_remove_ad = "remove_ad";
    public static string product_support = "support";
    public static string product_support_sub = "support_subscription";

    /// <summary>
    /// App Store product IDs, each paired with AppleAppStore.Name inside the IDs tables built in
    /// InitializePurchasing.
    /// </summary>
    public static string c_apple_item_1 = "item_1";
    public static string c_apple_item_2 = "item_2";
    public static string c_apple_remove_ad = "remove_ad";
    public static string c_apple_support = "support";
    public static string s_apple_support_sub = "support_subscription"; //소모성 X

    /// <summary>
    /// Google Play product IDs, each paired with GooglePlay.Name in the same tables.
    /// </summary>
    public static string c_google_item_1 = "item_1";
    public static string c_google_item_2 = "item_2";
    public static string c_google_remove_ad = "remove_ad";
    public static string c_google_support = "support";
    public static string s_google_support_sub = "support_subscription"; //소모성 X

    /// <summary>
    /// Static, so the store connection is shared by all instances and outlives any one of them;
    /// IsInitialized treats both fields being set as ready.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    public void Init(MainManager main_manager)
    {
        this.main_manager = main_manager;
    }

    void Start()
    {
        // Skips setup when a controller already exists from an earlier instance, since the field
        // is static.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // Prevents registering the products and calling UnityPurchasing.Initialize a second time.
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(product_item_1, ProductType.Consumable, new IDs
        {
            { c_apple_item_1, AppleAppStore.Name },
            { c_google_item_1, GooglePlay.Name }
        });

        builder.AddProduct(product_item_2, ProductType.Consumable, new IDs
        {
            {c_apple_item_2, AppleAppStore.Name },
            { c_google_item_2, GooglePlay.Name }
        });         

        // This entry carries only the Google Play mapping; the App Store mapping for the same
        // shared ID is added further down with the NonConsumable type.
        builder.AddProduct(product_remove_ad, ProductType.Consumable, new IDs
        {            
            { c_google_remove_ad, GooglePlay.Name }
        });

        builder.AddProduct(product_support, ProductType.Consumable, new IDs
        {
            { c_google_support, GooglePlay.Name },
        });        

        builder.AddProduct(product_support_sub, ProductType.Subscription, new IDs
        {
            { s_google_support_sub, GooglePlay.Name }
        });

        builder.AddProduct(product_remove_ad, ProductType.NonConsumable, new IDs
        {
            { c_apple_remove_ad, AppleAppStore.Name }
        });

        // Asynchronous; success arrives in OnInitialized and failure in OnInitializeFailed, and
        // until success BuyProductID and RestorePurchases only log.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Both are assigned together, and only in OnInitialized.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // Looks the product up by its shared ID, so callers pass one of the product_ fields;
            // an unknown ID yields null, which the next check handles.
            Product product = m_StoreController.products.WithID(productId);
            
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // The dim set here is cleared by ProcessPurchase on either receipt outcome or by
                // OnPurchaseFailed.
                main_manager.shop_manager.PurchaseDimmed(true);
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring runs only on iPhone and macOS players through IAppleExtensions; the callback
        // only logs the overall result.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        // After these assignments IsInitialized returns true.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Only logs; the controller stays null, so a later Start on a new instance calls
        // InitializePurchasing again.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Shared product ID, not the store-specific one, so it matches the product_ fields used
        // below.
        string item = args.purchasedProduct.definition.id;
        string indicator_txt = string.Empty;

        // Stays true unless Validate throws IAPSecurityException.
        bool validPurchase = true; // Presume valid for platforms with no R.V.

        // Built on each purchase from the tangle data for both stores and the application
        // identifier.
        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
            AppleTangle.Data(), Application.identifier);

        try //receipt body의 유효성 검증 핸들러 구현,  local Test는 catch
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            IPurchaseReceipt[] result = validator.Validate(args.purchasedProduct.receipt);
            // 영수증이 유효한 경우, 구입 영수증의 각 요소를 표시합니다. 
            Debug.Log("Receipt is valid. Contents:");
            // Each receipt entry is only logged; nothing compares its product ID to item.
            foreach (IPurchaseReceipt productReceipt in result)
            {// 각 항목은 상품 ID, 구입 시간 및 거래 ID가 포함 됩니다. 
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }
        }
        catch (IAPSecurityException)
        {
            // Only IAPSecurityException is caught, and the dim is cleared here because the
            // granting branch, which also clears it, is skipped.
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
            main_manager.shop_manager.PurchaseDimmed(false);
        }

        // 영수증이 유효하면 컨텐츠를 잠금을 해제 합니다.
        if (validPurchase)
        {
            // item_1 adds 5 Magic Touches, then picks the message by main_manager.locale; any
            // language not listed falls to the English default.
            if (string.Equals(item, product_item_1, System.StringComparison.Ordinal))
            {
                main_manager.PurchaseMagicTouch(5);

                switch (main_manager.locale)
                {
                    case SystemLanguage.Korean:
                        indicator_txt = "Magic Touch x5를 구입하셨습니다.";
                        break;
                    case SystemLanguage.Japanese:
                        indicator_txt = "あなたは Magic Touch x5 を購入しました。";
                        break;
                    case SystemLanguage.ChineseSimplified:
                        indicator_txt = "你已经购买了一个 Magic Touch x5。";
                        break;
                    case SystemLanguage.ChineseTraditional:
                        indicator_txt = "你已經購買了一個 Magic Touch x5。";
                        break;
                    case SystemLanguage.Thai:
                        indicator_txt = "คุณได้ซื้อ Magic Touch x5 แล้ว.";
                        break;
                    default:
                        indicator_txt = "You have purchased a Magic Touch x5.";
                        break;
                }
            }
            else if (string.Equals(item, product_item_2, System.StringComparison.Ordinal))
            {
                PlayGamesPlatform.Instance.ReportProgress(GPGSIds.achievement_foolish_motion, 100.0f, null); // 언락: 바보같은 짓         

                // item_2 adds 30 Magic Touches after unlocking its achievement.
                main_manager.PurchaseMagicTouch(30);

                switch (main_manager.locale)
                {
                    case SystemLanguage.Korean:
                        indicator_txt = "Magic Touch x30를 구입하셨습니다.";
                        break;
                    case SystemLanguage.Japanese:
                        indicator_txt = "あなたは Magic Touch x30 を購入しました。";
                        break;
                    case SystemLanguage.ChineseSimplified:
                        indicator_txt = "你已经购买了一个 Magic Touch x30。";
                        break;
                    case SystemLanguage.ChineseTraditional:
                        indicator_txt = "你已經購買了一個 Magic Touch x30。";
                        break;
                    case SystemLanguage.Thai:
                        indicator_txt = "คุณได้ซื้อ Magic Touch x30 แล้ว.";
                        break;
                    default:
                        indicator_txt = "You have purchased a Magic Touch x30.";
                        break;
                }
            }
            else if (string.Equals(item, product_remove_ad, System.StringComparison.Ordinal))
            {
                // PurchaseRemoveAd persists the flag and hides the title screen's ad-related
                // button and help image.
                main_manager.PurchaseRemoveAd();

                switch (main_manager.locale)
                {
                    case SystemLanguage.Korean:
                        indicator_txt = "Remove AD를 구입하셨습니다.";
                        break;
                    case SystemLanguage.Japanese:
                        indicator_txt = "あなたは Remove AD を購入しました。";
                        break;
                    case SystemLanguage.ChineseSimplified:
                        indicator_txt = "你已经购买了一个 Remove AD。";
                        break;
                    case SystemLanguage.ChineseTraditional:
                        indicator_txt = "你已經購買了一個 Remove AD。";
                        break;
                    case SystemLanguage.Thai:
                        indicator_txt = "คุณได้ซื้อ Remove AD แล้ว.";
                        break;
                    default:
                        indicator_txt = "You have purchased a Remove AD.";
                        break;
                }
            }
            else if (string.Equals(item, product_support, System.StringComparison.Ordinal))
            {
                PlayGamesPlatform.Instance.ReportProgress(GPGSIds.achievement_support, 100.0f, null); // 언락: 후원하기

                // Incremented and saved under SUPPORT_COUNT, the key MainManager.Init reads at
                // startup; the incremental achievement below advances one step per purchase.
                main_manager.support_count = main_manager.support_count + 1;
                ObscuredPrefs.SetInt("SUPPORT_COUNT", main_manager.support_count);

                PlayGamesPlatform.Instance.IncrementAchievement(GPGSIds.achievement_support_1000, 1, null);

                switch (main_manager.locale)
                {
                    case SystemLanguage.Korean:
                        indicator_txt = "후원해 주셔서 감사합니다.";
                        break;
                    case SystemLanguage.Japanese:
                        indicator_txt = "ご協力ありがとうございます。";
                        break;
                    case SystemLanguage.ChineseSimplified:
                        indicator_txt = "感谢您的支持。";
                        break;
                    case SystemLanguage.ChineseTraditional:
                        indicator_txt = "感謝您的支持。";
                        break;
                    case SystemLanguage.Thai:
                        indicator_txt = "ขอบคุณสำหรับการสนับสนุนของคุณ.";
                        break;
                    default:
                        indicator_txt = "Thank you for your support.";
                        break;
                }
            }
            else if (string.Equals(item, product_support_sub, System.StringComparison.Ordinal))
            {
            }
            else
            {
                // indicator_txt stays empty here, so no indicator or sound follows, but the dim is
                // still cleared below.
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }

            //Indicator 출력 & 재화 획득 효과음
            if (indicator_txt != string.Empty)
            {
                // Runs only when a branch above set a message.
                main_manager.ShowIndicator(indicator_txt);
                SoundManager.it.PlaySFX(SoundHelper.sfx_indicator_cash);
            }

            main_manager.shop_manager.PurchaseDimmed(false);
            // Reported after any valid purchase, whatever the product.
            PlayGamesPlatform.Instance.ReportProgress(GPGSIds.achievement_purchase_used, 100.0f, null); // 언락: 가게 가기
        }

        // Returned on every path, including an invalid receipt, so the store is told the
        // transaction is finished; this method never returns Pending.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Clears the dim set in BuyProductID, so the shop becomes usable again after a cancel or
        // error.
        main_manager.shop_manager.PurchaseDimmed(false);
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    private IEnumerator CheckReceipt(string receipt, string signature)
    {
        WWWForm form = new WWWForm();
        form.AddField("s_recipt", receipt);
        form.AddField("s_signiture", signature);

        WWW www = new WWW("http://url이 필요해요", form);
        yield return www;

        if(www.error == null)
        {
            int ret = Convert.ToInt32(www.text);
            if(ret == 1)
            {
            }
        }
        yield return null;
    }

}
