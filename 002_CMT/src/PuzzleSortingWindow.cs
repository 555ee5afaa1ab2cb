/*
 * Lets the player filter puzzles by star count and choose ascending or descending order, then
 * hands the choice back through a callback. Star choices are kept as a bitmask in which bit i
 * stands for the star i+1 toggle under _transStars. Init loads the caller's Param from key 999 and
 * sets the toggles from it; closing rebuilds a new SortParam from the toggles and passes it to
 * onClose.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using System.Linq;

public class PuzzleSortingWindow : PopupWindowBase
{

	[SerializeField]
	RectTransform _transStars;

	[SerializeField]
	ToggleGroupController _toggleGroupOrder;

	Param _param;




	/// <summary>
	/// Bit values for one to three stars; all three set gives 7.
	/// </summary>
	public static class StarFlag
	{
		public const int Star1 = 1 << 0;
		public const int Star2 = 1 << 1;
		public const int Star3 = 1 << 2;
	}

	public class OrderParam
	{
		public enum OrderType
		{
			Descending,
			Ascending,
		}

		public OrderType type;
		public string name;
	}

	/// <summary>
	/// Each entry's index equals its OrderType value, Descending 0 and Ascending 1, which Init and
	/// the close handler both rely on to map to and from order toggles.
	/// </summary>
	public static OrderParam[] _orders = new OrderParam[]
	{
		new OrderParam () { type = OrderParam.OrderType.Descending, name = "降順" },
		new OrderParam () { type = OrderParam.OrderType.Ascending, name = "昇順" },
	};

	public class SortParam
	{
		public int starFlags;
		public OrderParam order;


		/// <summary>
		/// starNum counts from 1, so IsStar(3) tests bit 2, value 4.
		/// </summary>
		public bool IsStar(int starNum)
		{
			return (starFlags & (1 << (starNum -  1))) != 0;
		}
	}

	public class Param
	{
		public SortParam sort;
		public UnityEngine.Events.UnityAction<SortParam> onClose;
	}


	public static SortParam CreateDefaultSortParam()
	{
		return new SortParam()
		{
			starFlags = StarFlag.Star1 | StarFlag.Star2 | StarFlag.Star3,
			order = GetOrderParam(OrderParam.OrderType.Descending),
		};
	}

	public static OrderParam GetOrderParam(OrderParam.OrderType type)
	{
		return _orders.FirstOrDefault(x => x.type == type);
	}
	

	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(null);

		// With no sort given, the default of all stars and descending order is written into the
		// caller's Param object.
		_param = (Param)initData[999];

		if (_param.sort == null)
			_param.sort = CreateDefaultSortParam();

		{
			var t = _transStars;

			for (var i = 0; i < t.childCount; ++i)
			{
				var toggle = t.GetChild(i).GetComponent<Toggle>();
				toggle.isOn = ((_param.sort.starFlags & (1 << i)) != 0);
			}
		}

		_toggleGroupOrder.SetAllTogglesOff();
		// The order type's value picks the toggle at that index, so order toggles must follow the
		// _orders order.
		var ordersIndex = (int)_param.sort.order.type;
		_toggleGroupOrder.SetActiveToggle(_toggleGroupOrder.ToggleList[ordersIndex], true);
	}

	public override void OnClieckdCloseAndDestroy()
	{
		if (_param.onClose != null)
		{
			var type = _toggleGroupOrder.GetActiveToggle();

			var sort = new SortParam();

			{
				var t = _transStars;

				// Flags start at zero, so turning every star toggle off yields 0 rather than the
				// default.
				sort.starFlags = 0;

				for (var i = 0; i < t.childCount; ++i)
				{
					var toggle = t.GetChild(i).GetComponent<Toggle>();

					if (toggle.isOn)
						sort.starFlags |= (1 << i);
				}
			}
			
			// The active toggle's position among its siblings indexes _orders, the reverse of the
			// mapping used in Init.
			sort.order = _orders[type.transform.GetSiblingIndex()];

			_param.onClose(sort);
		}

		base.OnClieckdCloseAndDestroy();
	}
}
