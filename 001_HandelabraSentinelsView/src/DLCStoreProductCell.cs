/*
 * Shows one DLC store product as a grid cell. ConfigureWithProduct sets the title, image and alpha
 * and stores the product. Update rechecks the update-required badge every frame. OnClick raises
 * onProductSelected, but only for an available product.
 */
using UnityEngine;



namespace Handelabra.Sentinels.View
{
    public class DLCStoreProductCell : MonoBehaviour
	{
		public UILabel TitleLabel;
		public UISprite ImageSprite;
		public UISprite UpdateRequiredSprite;
		
		[System.NonSerialized]
		private Product _product;
		
		public delegate void Action<T>(T obj);
		public event Action<Product> onProductSelected;

		private void Start()
		{
			
		}

		private void Update()
		{
			RefreshUpdateRequiredSprite();
		}

		/// <summary>
		/// For an unavailable product the image is cleared and RefreshTitleLabel shows 'Coming
		/// Soon!'. Alpha is set to 1 only for available products, so other cells keep whatever
		/// alpha they had.
		/// </summary>
		public void ConfigureWithProduct(Product product)
		{
			if(product.Available)
			{
				TitleLabel.text = DLCHelper.LocalizedTitleForProduct(product);
				ImageSprite.spriteName = product.Identifier;
				GetComponent<UIWidget>().alpha = 1;
			}
			else
			{
				ImageSprite.spriteName = null;
			}


			_product = product;
			RefreshTitleLabel();
			RefreshUpdateRequiredSprite();
		}

		private void RefreshTitleLabel()
		{
			if(_product != null && _product.Available)
			{
				TitleLabel.text = DLCHelper.LocalizedTitleForProduct(_product);
			}
			else
			{
				TitleLabel.text = "Coming Soon!";
			}
		}

		private void RefreshUpdateRequiredSprite()
		{
			bool show = false;


			if(_product != null && _product.Available)
			{
				// The badge shows when a purchased product is either not downloaded or not up to
				// date. A missing, unavailable or unpurchased product never shows it.
				show = DLCHelper.IsProductPurchased(_product) && (!DLCHelper.IsProductDownloaded(_product) || !DLCHelper.IsProductUpToDate(_product));
			}

			UpdateRequiredSprite.gameObject.SetActive(show);
		}

		public void OnClick()
		{
			if(onProductSelected != null && _product != null && _product.Available)
			{
				onProductSelected(_product);
			}
		}
	}
}
