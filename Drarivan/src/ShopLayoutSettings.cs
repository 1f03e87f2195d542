/*
 * Builds the shop layout in a lazily created singleton. Category models, taken from a parameter
 * asset or from the caller, become layout models sorted into two lists by island id, which then
 * replace the lists in the shared ShopLayoutData.
 */
using System.Collections.Generic;
using Drarivan.Models;

public class ShopLayoutSettings
{
	private static ShopLayoutSettings sInstance;
	public static ShopLayoutSettings I
	{
		get
		{
			return sInstance ?? (sInstance = new ShopLayoutSettings());
		}
	}

	private ShopLayoutData m_shopLayoutData = new ShopLayoutData();
	public ShopLayoutData ShopLayoutData
	{
		get
		{
			return m_shopLayoutData;
		}
	}

	public void SetServerShopLayoutParameters()
	{
		// The asset is loaded and converted only on the first call, and later calls reuse the
		// cached list.
		if (_default == null) {
			var shopParams = UnityEngine.Resources.Load ("Parameter/ShopLayoutParam.param") as ShopLayoutParam;

			_default = new List<StoreBuildingCategoryModel> ();
			foreach (var setting in shopParams.Param) {
				_default.Add (new StoreBuildingCategoryModel (setting));
			}
		}

		SetServerShopLayoutParameters (_default);
	}

	//default categories used
	private List<StoreBuildingCategoryModel> _default;

	private ShopLayoutData _tmp;

	public void SetServerShopLayoutParameters(List<StoreBuildingCategoryModel> categories)
	{
		_tmp = new ShopLayoutData();
		
		_tmp.ShopLayoutList = new List<ShopLayoutModel>();
		_tmp.secondLayout = new List<ShopLayoutModel>();
		
		foreach (var category in categories) {
			// IsDeploy receives the inverse of the category's partial flag.
			var model = new ShopLayoutModel (
				category.id, !category.partial, category.badge, category.badgeType, category.label, category.labelType, category.categoryType, category.fileName, category.items
			);
			// A category tied to both island ids 1 and 2 is added to both lists as the same model
			// instance.
			if (category.hasByIslandId (1)) _tmp.ShopLayoutList.Add (model);
			if (category.hasByIslandId (2)) _tmp.secondLayout.Add (model);
		}
		
		// Called only after both lists are filled.
		_tmp.AddBoxItemCategory();

		if (_tmp != null)
		{
			if (_tmp.ShopLayoutList != null)
			{
				m_shopLayoutData.ShopLayoutList = _tmp.ShopLayoutList;
			}
			
			if (_tmp.secondLayout != null)
			{
				m_shopLayoutData.secondLayout = _tmp.secondLayout;
			}
		}

	}
}
