using System;

public partial class Cat17Tower : DecopartsManager
{
	[Flags]
	public enum ActionType
	{
		HANMOCK = 0x1,
		/// <summary>
		/// Each value is one bit, so a useFlag of 1, 2, 4, 8 or 16 in Finish matches one of these
		/// routes.
		/// </summary>
		CATHOUSE1 = 0x2,
		CATHOUSE2 = 0x4,
		HOUSE = 0x8,
		BASKET = 0x10,
		NUM = 0x20
	}

	private const int ROUTE_MAX = 5;

	public UnityEngine.GameObject[] object3D;

	public UnityEngine.Vector2 inEntry;

	public UnityEngine.Vector2[] outEntry;

	public RouteParam[] hanmockRoute;

	public RouteParam[] catHouseRoute1;

	public RouteParam[] catHouseRoute2;

	public RouteParam[] houseRoute;

	public RouteParam[] basketRoute;

	public UnityEngine.Vector3[] outRoute;

	public UnityEngine.Vector3[] inRoute;

	public void InitForSlot()
	{
		SetDisplay(true);
	}

	public void SetDisplay(bool boolean)
	{
		for (int i = 0; i < object3D.Length; i++)
		{
			object3D[i].SetActive(boolean);
		}
		base.gameObject.SetActive(boolean);
	}

	/// <summary>
	/// Frees the place a cat held when its state ends. Only useFlag 8 clears the out list;
	/// every other listed flag clears the in list.
	/// </summary>
	public void Finish(int useFlag, Character chara, int index)
	{
		m_Used &= ~useFlag;
		switch (useFlag)
		{
		case 1:
			RemoveInList(chara);
			break;
		case 2:
			RemoveInList(chara);
			break;
		case 4:
			RemoveInList(chara);
			break;
		case 8:
			RemoveOutList(chara);
			break;
		case 16:
			RemoveInList(chara);
			break;
		}
	}
}
