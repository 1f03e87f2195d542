/*
 * RewardModel is an abstract base that holds only an id. Its three subclasses each carry a
 * SubClass attribute pairing them with one RewardType value: NONE, ITEM or TRAVELNYACOLOR.
 * ItemRewardModel resolves its item id through objectsItemList, and TravelerColorRewardModel
 * stores a single color id.
 */
using Drarivan;

namespace Drarivan.Models
{
	/// <summary>
	/// Names RewardType and NoneRewardModel for the SuperClass attribute; the subclasses below
	/// declare their matching RewardType values.
	/// </summary>
	[SuperClass(typeof(RewardType), typeof(NoneRewardModel))]
	public abstract class RewardModel
	{
		public int id;

		protected RewardModel()
		{
		}
	}

	[SubClass(RewardType.NONE)]
	public class NoneRewardModel : RewardModel
	{
		public NoneRewardModel()
		{
		}
	}

	[SubClass(RewardType.ITEM)]
	public class ItemRewardModel : RewardModel
	{
		[SerializableField("itemId")]
		protected int m_itemId;

		[SerializableField("itemCount")]
		protected int m_itemCount;

		public ItemRewardModel()
		{
		}

		public ItemList item
		{
			get
			{
				return (!(GameController.sInstance != null)) ? ItemList.NONE : GameController.sInstance.objectsItemList[m_itemId];
			}
		}

		public int itemCount
		{
			get
			{
				return m_itemCount;
			}
		}
	}

	[SubClass(RewardType.TRAVELNYACOLOR)]
	public class TravelerColorRewardModel : RewardModel
	{
		[SerializableField("travelNyaColorId")]
		protected int m_travelerColorId;

		public TravelerColorRewardModel()
		{
		}

		public int travelerColorId
		{
			get
			{
				return m_travelerColorId;
			}
		}
	}
}
