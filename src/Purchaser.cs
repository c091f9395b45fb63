using System;
using UnityEngine;
using UnityEngine.Purchasing;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class Purchaser : MonoBehaviour, IStoreListener{
 
	public MazeMapManager manager;
	public Manager3D manager3D;
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    // General product identifiers for the consumable and non-consumable products.
    // Use these handles in the code to reference which product to purchase. Also use these values 
    // when defining the Product Identifiers on the store.
    public static string product_A = "product.a"; 
    public static string product_B = "product.b";
    public static string product_C = "product.c";
    public static string product_Ads = "noads";


    void Start(){
        if (m_StoreController == null){
            InitializePurchasing();
        }
    }

    public void InitializePurchasing(){
        if (IsInitialized()){
            return;
        }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());


        builder.AddProduct(product_A, ProductType.Consumable);
        builder.AddProduct(product_B, ProductType.Consumable);
        builder.AddProduct(product_C, ProductType.Consumable);
        builder.AddProduct(product_Ads, ProductType.NonConsumable);
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized(){
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void BuyProductA(){
        BuyProductID(product_A);
    }
    public void BuyProductB(){
        BuyProductID(product_B);
    }
    public void BuyProductC(){
        BuyProductID(product_C);
    }

    public void BuyProductAds(){
        BuyProductID(product_Ads);
    }


    void BuyProductID(string productId){
        if (IsInitialized()){
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase){
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else{
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else{
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases(){
        if (!IsInitialized()){
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer){
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((bool result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else{
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    // --- IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions){
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        if  (PlayerPrefs.GetInt("plyrads") != 3331){
            if (IsInitialized()){
                Product product = m_StoreController.products.WithID(product_Ads);
                if (product != null && product.hasReceipt){
                PlayerPrefs.SetInt("plyrads",3331);
					if (manager) {
						manager.ShowMsg ("Ads Removed");
					}
                }
            }
        }

        CurrencyChange();
    }

    void OnLevelWasLoaded(int level){
        if (IsInitialized()){
            CurrencyChange();
        }
    }


    public void CurrencyChange(){
        string UIProductA = m_StoreController.products.WithID(product_A).metadata.localizedPrice.ToString();
        string UIProductB = m_StoreController.products.WithID(product_B).metadata.localizedPrice.ToString();
        string UIProductC = m_StoreController.products.WithID(product_C).metadata.localizedPrice.ToString();
        string UIProductAds = m_StoreController.products.WithID(product_Ads).metadata.localizedPrice.ToString();

		if (manager) {
			manager.ChangeStoreCurrency (UIProductA, UIProductB, UIProductC, UIProductAds);
		}else{
			manager3D.ChangeStoreCurrency (UIProductA, UIProductB, UIProductC, UIProductAds);
		}
    }


    public void OnInitializeFailed(InitializationFailureReason error){
		if (manager) {
			manager.ShowMsg ("Error");
		} else {
			manager3D.ShowMssg ("Error", 4f, false, 0);
		}
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args){
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, product_A, StringComparison.Ordinal)){
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
                PlayerPrefs.SetInt("Coins",PlayerPrefs.GetInt("Coins") +400);
        }
        // 'Product B'
        else if (String.Equals(args.purchasedProduct.definition.id, product_B, StringComparison.Ordinal)){
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            PlayerPrefs.SetInt("Coins",PlayerPrefs.GetInt("Coins") +1000);
        }
        // 'Product C'
        else if (String.Equals(args.purchasedProduct.definition.id, product_C, StringComparison.Ordinal)){
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

                PlayerPrefs.SetInt("Coins",PlayerPrefs.GetInt("Coins") +1700);

        }
        else if (String.Equals(args.purchasedProduct.definition.id, product_Ads, StringComparison.Ordinal)){
            PlayerPrefs.SetInt("plyrads",3331);
			if (manager) {
				manager.ShowMsg ("Ads removed");
			}else{
				manager3D.ShowMssg ("Ads removed", 4f, false, 0);
			}
        }else{
			if (manager) {
				manager.ShowMsg ("Purchase was not successful");
			}else{
				manager3D.ShowMssg ("Purchase was not successful", 4f, false, 0);
			}
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        if (!(args.purchasedProduct.definition.id == product_Ads)){
        	if (manager) {

			manager.ShowMsg ("Total Coins: " + PlayerPrefs.GetInt ("Coins"));
			manager.CoinsTxt.text = PlayerPrefs.GetInt ("Coins") + string.Empty;
			}else{
				GameObject ObjM3D = GameObject.FindGameObjectWithTag("Manager3D");
				GameObject ObjMIntro = GameObject.FindGameObjectWithTag("IntroManager");
				if (ObjM3D) {
					manager3D = GameObject.FindGameObjectWithTag("Manager3D").GetComponent<Manager3D> ();
					manager3D.ShowMssg ("Total Coins: " + PlayerPrefs.GetInt ("Coins"), 4f, false, 0);

				} else if (ObjMIntro){
					manager = GameObject.FindGameObjectWithTag("IntroManager").GetComponent<MazeMapManager>();
					manager.ShowMsg ("Total Coins: " + PlayerPrefs.GetInt ("Coins"));
					manager.CoinsTxt.text = PlayerPrefs.GetInt ("Coins") + string.Empty;
				}
			}
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
