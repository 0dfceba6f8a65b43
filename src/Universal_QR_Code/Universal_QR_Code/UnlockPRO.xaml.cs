/*
 * Modal page that sells subscriptions through the in-app billing plugin, shows their localized
 * prices, restores earlier purchases and stores the result as the "unlocked" preference. Each
 * billing call connects, does its work and disconnects in a finally block, so the helpers are
 * awaited one after another rather than together. Products "10", "11" and "12" are all requested
 * as subscriptions. MakePurchase buys one product and then re-checks all three ids, closing the
 * modal when any is owned.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.InAppBilling;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Essentials;
using Plugin.Media;
using Plugin.Media.Abstractions;
using ZXing.Net.Mobile.Forms;
using ZXing.Mobile;
using ZXing;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Microsoft.AppCenter.Analytics;
using Plugin.Toast;

namespace Universal_QR_Code
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UnlockPRO : ContentPage
	{

		bool defaultBool;
		public UnlockPRO()
		{
			// Sets the iOS modal presentation style before the XAML is loaded.
			this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetModalPresentationStyle(Xamarin.Forms.PlatformConfiguration.iOSSpecific.UIModalPresentationStyle.FormSheet);
			InitializeComponent();
		}
		 
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}


		/// <summary>
		/// Async void, so the click handlers cannot await it or observe its errors. A failed
		/// ConnectAsync returns here; the finally still disconnects, and the ownership re-check
		/// below never runs.
		/// </summary>
		public async void MakePurchase(string idinapp)
		{             
			var billing = CrossInAppBilling.Current;
			try{
				if (!await billing.ConnectAsync()){ 
					return;
				}
				InAppBillingPurchase purchase = await billing.PurchaseAsync(idinapp, ItemType.Subscription); 
				//Check if purchase is null and  display an alert
				if (purchase == null){
					// A null purchase is treated as not bought, and the unlocked flag is cleared.
					await DisplayAlert(String.Empty, "Did not purchase, try again later", "OK");
                    SettaComeAcquistato(false);
                }else{
					if (purchase.State == PurchaseState.Purchased){
						// unlock content for the user
						if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.Android){
							// On Android, an unacknowledged purchase is acknowledged with its
							// token.
							if (!purchase.IsAcknowledged){
								await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);                                    
							}
						}
                        
                        // Only ids "11" and "12" send an analytics event; "10" sends none.
                        if (idinapp == "11")
						{
							Analytics.TrackEvent("SUB monthly");
                        }
                        else if (idinapp == "12")
						{
							Analytics.TrackEvent("SUB yearly");
                        }
					}
				} 
			}catch (InAppBillingPurchaseException purchaseEx){ 
				// The message is always empty, so a purchase exception returns from the method
				// after the finally disconnects, skipping the re-check.
				string message = string.Empty;
				if (string.IsNullOrWhiteSpace(message)){
					return;
				}
			}catch (Exception ex){ 
			}finally{
				//Disconnect
				await billing.DisconnectAsync();
			}

			// Runs after the disconnect above. Each check opens its own connection, and any owned
			// id sets the flag and closes the page; if none is found, the flag is left as it was.
			try{
				var itemPurchased = await WasItemPurchasedSub("10");
                var itemPurchased2 = await WasItemPurchasedSub("11");
				var itemPurchased3 = await WasItemPurchasedSub("12");
				if (itemPurchased || itemPurchased2 || itemPurchased3)
				{
					SettaComeAcquistato(true);
					await Navigation.PopModalAsync();
				}
			}catch (Exception ex){
				
			}
		}


		protected async override void OnAppearing()
		{
			try
			{
				// The three prices are fetched in sequence, each on its own connection.
				string stringaPrezzo10 = await LocalizedPriceAsync("10");
                
                string stringaPrezzo11 = await LocalizedPriceAsync("11");

				string stringaPrezzo12 = await LocalizedPriceAsync("12");

				// Labels change only if all three prices came back. For example, if "11" fails and
				// returns "", none of the three labels gets a price.
				if (stringaPrezzo10 != "" && stringaPrezzo11 != "" && stringaPrezzo12 != ""){
                    unlock10.Text += " for " + stringaPrezzo10.ToString();
                    unlock11.Text += " for " + stringaPrezzo11.ToString();
					unlock12.Text += " for " + stringaPrezzo12.ToString();
                }
			}
			catch (Exception ex)
			{
				
			}
            
		}


        /// <summary>
        /// Sets the flag from a single id. A failed connection also yields false, which clears the
        /// flag.
        /// </summary>
        public static async void CheckStatusOfSubscription(string idinapp)
		{
            try
			{
				var itemPurchased = await WasItemPurchasedSub(idinapp);
				if (itemPurchased)
				{
					SettaComeAcquistato(true);
				}
				else
				{
					SettaComeAcquistato(false);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}
		}

		async Task<string> LocalizedPriceAsync(string product)
        {
			string localizedPrice = "";
			var billing = CrossInAppBilling.Current;
            try
			{
				var productId = new string[] { product };
				if (!await billing.ConnectAsync())
				{
					return localizedPrice;
				}
				var items = await billing.GetProductInfoAsync(ItemType.Subscription, productId);
				// First throws on an empty result; the catch turns that into "".
				localizedPrice = items.First().LocalizedPrice;
                
                return localizedPrice;
            }
            catch (Exception ex)
			{
                return localizedPrice;
			}
			
		}


        // Just check if the user has a subscription
        public static async Task<bool> WasItemPurchasedSub(string productId)
		{
			var billing = CrossInAppBilling.Current;
			try
			{
				//Try to connect and see if we have been purchased this in the past....
				//in the code below will check if any subscription currently active
				if (!await billing.ConnectAsync())
					return false;

				//check purchases 
				var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);

				//Check for null, didn't load correctly or network issue?
				if (purchases == null){
					return false;
				}else{
					//check for any product that macthes the one passed in
					var didBuy = purchases?.Any(p => p.ProductId == productId);

					if (didBuy.HasValue && didBuy.Value){
						return true;
					}else{
						return false;
					}
				}
			}
			catch (InAppBillingPurchaseException ex){ 
				
				return false;
			}
			catch (Exception ex)
			{
				//Something has went wrong
				
				return false;
			}
			finally
			{
				// Disconnects on every path, including the early returns.
				await billing.DisconnectAsync();
			}

		}


		async void restore_Clicked(object sender, EventArgs e)
		{
			//Restore
			try
			{
				// Checks weekly, then monthly, then yearly, stopping at the first one found, so
				// there are up to three connect cycles.
				if (await WasItemPurchasedSub("10"))
                {
					await DisplayAlert(String.Empty, "We did it! No more ads and PRO features weekly subscription has been restored and is now active. Enjoy the app", "OK");
					SettaComeAcquistato(true);
				}else if(await WasItemPurchasedSub("11"))
				{
					await DisplayAlert(String.Empty, "We did it! No more ads and PRO features monthly subscription has been restored and is now active. Enjoy the app", "OK");
                    SettaComeAcquistato(true);
                }
				else if (await WasItemPurchasedSub("12"))
                {
					await DisplayAlert(String.Empty, "We did it! No more ads and PRO features yearly subscription has been restored and is now active. Enjoy the app", "OK");
                    SettaComeAcquistato(true);
                } else{
					await DisplayAlert(String.Empty, "Did not manage to Restore, no in-app purchase has been placed here.", "OK");
                    SettaComeAcquistato(false);
                }
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}
        }


        /// <summary>
        /// The flag is stored under the "unlocked" key; a failed write is ignored.
        /// </summary>
        public static void SettaComeAcquistato(bool v)
        {
	        try
	        {
		        Preferences.Set("unlocked", v);
	        }
	        catch (Exception e)
	        {
		        
	        }
        }

        async void Termsofuse_privacy(object sender, System.EventArgs e)
		{
			try
			{
                // Opens the terms page through the system launcher.
                await Xamarin.Essentials.Launcher.OpenAsync(new Uri(
                    "https://terms.example/p/terms-of-use-subscription-subscriptions.html"
                ));
            }
			catch (Exception ex)
			{
				
			}
		}
        

        void unlock10_Clicked(object sender, EventArgs e)
        {
			// Runs without being awaited.
			MakePurchase("10");
        }


        void unlock11_Clicked(object sender, EventArgs e)
		{
			MakePurchase("11");
		}
		async void X_Clicked(object sender, System.EventArgs e)
		{
			// Closes the modal without changing the flag.
			await Navigation.PopModalAsync();
        }

        void unlock12_Clicked(object sender, System.EventArgs e)
        {
            MakePurchase("12");
        }
    }
}
