/*
 * Resolves display names for reward and object kinds and loads the default card icon. The ObjKind
 * overload maps each kind, and for gems and items specific ids, to an item category and kind id.
 * It then calls the PresentKind overload, which reads the name from item or card master data. Ids
 * that are not mapped fall back to fixed texts.
 */
using UnityEngine;

public class ObjectDataGetUtils
{
	private const string	DEFAULT_CARD_ICON_NAME	= "CardIcon0000";
	private const string	DEFAULT_CARD_ICON_PATH	= "Images/" + DEFAULT_CARD_ICON_NAME;

    public ObjectDataGetUtils()
    {
    }

    public static string GetName(ObjKind Kind, int id, bool isShowLog = false)
    {
        switch (Kind)
        {
            case ObjKind.Heart:
                {
                    return GetName(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PaymentItem, 2);
                }

            case ObjKind.Gem:
				// Gem ids 2 and 1 map to payment items 3 and 4. Any other gem id uses the generic
				// gem text from SystemTextManager.
				switch (id)
				{
					case 2:
						return GetName(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PaymentItem, 3);
					case 1:
						return GetName(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PaymentItem, 4);
					default:
						return SystemTextManager.GetText(SystemTextManager.Keywords.gem);
				}

			case ObjKind.Pecos:
                {
                    return GetName(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PaymentItem, 1);
                }

            case ObjKind.Card:
                {
                    return GetName(AppDefine.PresentKind.Card, AppDefine.ItemCategory.None, id);
                }

            case ObjKind.Item:
                {
                    switch (id)
                    {
                        // Item ids become a category and kind id. 10001 to 10003 become puzzle
                        // items 1 to 3, 30001 and 20001 become ticket items 1 and 2, and 40001 and
                        // 40002 become payment items 10 and 5.
                        case 10001:
                            {
                                return GetName(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PuzzleItem, 1);
                            }

                        case 10002:
                            {
                                return GetName(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PuzzleItem, 2);
                            }

						case 10003:
							{
								return GetName(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PuzzleItem, 3);
							}

						case 30001:
						{
							return GetName(AppDefine.PresentKind.Item, AppDefine.ItemCategory.TicketItem, 1);
						}

						case 20001:
						{
							return GetName(AppDefine.PresentKind.Item, AppDefine.ItemCategory.TicketItem, 2);
						}

						case 40001:
						{
							return GetName(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PaymentItem, 10);
						}

						case 40002:
						{
							return GetName(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PaymentItem, 5);
						}

						default:
                            {
                                // Item ids not listed above return this fixed Japanese text
                                // instead of a master-data lookup.
                                return "アイテム";
                            }
                    }
                }

            case ObjKind.Map:
                {
                    // Maps resolve to an empty string, because the PresentKind overload returns
                    // empty for IPMap.
                    return GetName(AppDefine.PresentKind.IPMap, AppDefine.ItemCategory.None, -1);
                }

            case ObjKind.Drop:
                {
                    // Drop ids pass through unchanged as event-point item kind ids.
                    return GetName(AppDefine.PresentKind.Item, AppDefine.ItemCategory.EventPointItem, id);
                }

            case ObjKind.Pinbatch:
                {
                    PinbatchMasterData pMaster = PinbatchMasterData.GetMasterDataByPinbatchId(id);
                    // A master record with id 0 counts as not found and is replaced by the generic
                    // pinbatch text.
                    if (pMaster.id == 0)
                    {
                        return SystemTextManager.GetText(SystemTextManager.Keywords.pinbatch);
                    }
                    else
                    {
                        return pMaster.name;
                    }
                }


            default:
                {
                    // Kinds without a case log only when isShowLog is set, then leave the switch
                    // and return "No Name".
                    if (isShowLog) Debug.Log("GetName(...) can't find name < Kind:" + Kind + ", id :" + id + ">...\n");
                }
                break;
        }

        return "No Name";
    }

    public static string GetName(AppDefine.PresentKind presentKind, AppDefine.ItemCategory category, int kindId)
    {
        switch (presentKind)
        {
            case AppDefine.PresentKind.Item:
                {
                    // ConvertToItemId combines the category and kind id into one item id before
                    // the master lookup.
                    return ItemMasterData.GetMasterData(ItemMasterData.ConvertToItemId(category, kindId)).ItemName;
                }

            case AppDefine.PresentKind.Card:
                {
                    // Cards are looked up by kindId alone; the category is ignored.
                    return CardMasterData.GetMasterData(kindId).CharaName;
                }

            case AppDefine.PresentKind.IPMap:
                {
                    return string.Empty;
                }
        }

        // Any other present kind yields an empty string.
        return string.Empty;
    }

    public static string GetDetail(ObjKind Kind, int id, bool isShowLog = false)
    {
        return string.Empty;
    }

    public static string GetDetail(AppDefine.PresentKind presentKind, AppDefine.ItemCategory category, int kindId)
    {
        return string.Empty;
    }

	/// <summary>
	/// デフォルトのカードアイコンを読み込んで返す
	/// </summary>
	/// <returns></returns>
	public static Sprite LoadDefaultCardIcon()
	{
		// Requests the CardIcon0000 sprite under the Images path through ResourceManager.
		return SingletonBase<ResourceManager>.GetInstance().LoadSprite(DEFAULT_CARD_ICON_PATH, DEFAULT_CARD_ICON_NAME);
	}
}
