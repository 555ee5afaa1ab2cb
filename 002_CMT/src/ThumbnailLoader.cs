/*
 * Loads a thumbnail sprite for a kind, category and id, and pushes it to whichever AppRenderer,
 * SpriteRenderer or Image target is set and to an optional callback. LoadThumbnail and
 * LoadPinbatchThumbnail store the request in fields, bump a request counter and register
 * OnLoadThumbnail as a coroutine on AppSystemManager. The coroutine reads those fields, picks a
 * source by kind (master data plus an asset bundle load for cards, pinbatches and map parts,
 * direct lookup for items) and waits on the load callback. Only the latest request's result is
 * applied, and repeating the current request reuses the stored sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class ThumbnailLoader
{

	[SerializeField]
	private AppRenderer m_TargetRenderer;

	[SerializeField]
	private SpriteRenderer m_TargetSpriteRenderer;

	[SerializeField]
	private Image m_TargetImage;

	// 現在ロードしているカテゴリ
	private AppDefine.PresentKind 		m_Kind 			= AppDefine.PresentKind.None;
	private AppDefine.ItemCategory		m_Category		= AppDefine.ItemCategory.None;
	/// <summary>
	/// m_SubId and m_Level are filled only on the pinbatch path; other loads reset them to 0.
	/// </summary>
	private int 						m_Id 			= 0;
	private int 						m_SubId 		= 0;
	private int 						m_Level 		= 0;

	// ロードしたサムネイル
	private Sprite 						m_ThumbnailSprite = null;

	// 最新のロード要求番号
	private int 						m_LoadRequestId = 0;

	// サムネイルが切り替わったときに呼ばれるコールバック
	private Action<Sprite> 				m_Callback = null;

	//! カード凸サムネパス.
	private const		string			CARD_THUMBNAIL_PATH				= "Images/Thumbnail/IP{0:D4}";

	//! カード凸サムネ名称.
	private const		string			CARD_THUMBNAIL_NAME				= "CardIcon{0:D4}";

	//! ピンバッチ画像パス.
	private const		string			PINBATCH_PATH					= "Pinbatch";

	//! ピンバッチ画像名.
	private const		string			PINBATCH_NAME					= "pb_{0:D4}_{1}";

	//! マッパーが利用する配置物のルート(_swg).
	private const		string			CUSTOM_PARTS_BUNDLE_NAME		= "MapImage/_CustomArea";

	//! マッパーが利用する配置物の親フォルダ.
	private	const		string			CUSTOM_PARTS_PATH				= "MapImage/_CustomArea/Thumbnail/{0:D2}";

	//! マッパーが利用する配置物の小サイズ名.
	private const		string			CUSTOM_PARTS_NAME_S				= "Assets/Map/Resources/MapImage/_CustomArea/Thumbnail/{0:D2}/CustomIcon_{1:D2}_{2:D2}_{3:D2}_S.png";

	//! マッパーが利用する配置物の大サイズ名.
	private const		string			CUSTOM_PARTS_NAME_L				= "Assets/Map/Resources/MapImage/_CustomArea/Thumbnail/{0:D2}/CustomIcon_{1:D2}_{2:D2}_{3:D2}_L.png";

	//! マッパーが利用する配置物(R)の小サイズ名.
	private const		string			CUSTOM_PARTS_RSOURCE_NAME_S		= "CustomIcon_{0:D2}_{1:D2}_{2:D2}_S";

	//! マッパーが利用する配置物(R)の大サイズ名.
	private const		string			CUSTOM_PARTS_RSOURCE_NAME_L		= "CustomIcon_{0:D2}_{1:D2}_{2:D2}_L";

	/// <summary>
	/// The three targets are independent; any combination may be set and SetSprite updates each one
	/// that is non-null.
	/// </summary>
	public void SetTarget( AppRenderer target )
	{
		m_TargetRenderer = target;
	}

	public void SetTarget( SpriteRenderer target )
	{
		m_TargetSpriteRenderer = target;
	}

	public void SetTarget( Image target )
	{
		m_TargetImage = target;
	}

	public void SetCallback( Action<Sprite> callback )
	{
		m_Callback = callback;
	}

	/// <summary>
	/// m_LoadRequestId is left as is, so a load already running still passes its check and calls
	/// SetSprite, which now reaches no target or callback.
	/// </summary>
	public void Clear()
	{
		m_TargetRenderer 		= null;
		m_TargetSpriteRenderer 	= null;
		m_TargetImage 			= null;
		m_ThumbnailSprite 		= null;
		m_Callback 				= null;

		m_Kind 					= AppDefine.PresentKind.None;
		m_Category				= AppDefine.ItemCategory.None;
		m_Id 					= 0;
		m_SubId 				= 0;
		m_Level					= 0;
	}

	/// <summary>
	/// Maps an object kind to a present kind, category and index. Heart, Pecos and Gem ignore id;
	/// Item translates only the listed ids, and any other id loads nothing and leaves the current
	/// state.
	/// </summary>
	public void LoadThumbnail( ObjKind Kind, int id )
	{
		switch( Kind )
		{
			case ObjKind.Heart:
			{
                    LoadThumbnail(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PaymentItem, 2);
                    break;
			}
			case ObjKind.Pecos:
			{
                    LoadThumbnail(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PaymentItem, 1);
                    break;
			}
			case ObjKind.Gem:
			{
                    LoadThumbnail(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PaymentItem, 4);
                    break;
			}
			case ObjKind.Card:
			{
					LoadThumbnail( AppDefine.PresentKind.Card, AppDefine.ItemCategory.None, id );
					break;
			}
			case ObjKind.Item:
			{
					switch( id )
					{
						case 10001:
                            LoadThumbnail(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PuzzleItem, 1);
							break;
						case 10002:
                            LoadThumbnail(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PuzzleItem, 2);
                            break;
						case 10003:
                            LoadThumbnail(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PuzzleItem, 3);
                            break;
						case 30001:
                            LoadThumbnail(AppDefine.PresentKind.Item, AppDefine.ItemCategory.TicketItem, 1);
							break;
						case 20001:
                            LoadThumbnail(AppDefine.PresentKind.Item, AppDefine.ItemCategory.TicketItem, 2);
                            break;
						case 40001:
                            LoadThumbnail(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PaymentItem, 10);
							break;
						case 40002:
                            LoadThumbnail(AppDefine.PresentKind.Item, AppDefine.ItemCategory.PaymentItem, 5);
                            break;
					}
					break;
			}
			case ObjKind.Map:
			{
                // IPMap yields a null sprite, so targets are hidden and the callback receives
                // null.
                LoadThumbnail(AppDefine.PresentKind.IPMap, AppDefine.ItemCategory.None, -1);
				break;
			}
			case ObjKind.Drop:
			{
                    LoadThumbnail(AppDefine.PresentKind.Item, AppDefine.ItemCategory.EventPointItem, id);
					break;
			}
			case ObjKind.Pinbatch:
			{
				LoadThumbnail( AppDefine.PresentKind.Pinbatch, AppDefine.ItemCategory.None, id );
				break;
			}
		}
	}

	//
	// 新しいサムネイルをロードする
	//
	public void LoadThumbnail( AppDefine.PresentKind presentKind, AppDefine.ItemCategory category, int kindId, bool forceLoad = false )
	{
		// 現在のカテゴリと読み込もうとしているカテゴリが同じならスキップ
		if( m_Kind == presentKind && m_Category == category && m_Id == kindId && forceLoad == false )
		{
			// 前回ロードしたSpriteを再利用
			SetSprite( m_ThumbnailSprite );
			// No coroutine starts and the counter stays the same, so a load still running for the
			// same request will still apply its result.
			return;
		}

		m_Kind = presentKind;
		m_Category = category;
		m_Id = kindId;
		m_SubId = 0;
		m_Level = 0;
		m_ThumbnailSprite = null;
		// Bumping the counter makes any coroutine already running discard its result.
		m_LoadRequestId++;

		// The coroutine reads m_Kind, m_Category, m_Id and the rest when it runs, so these fields
		// must be set before registering it.
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(  OnLoadThumbnail() );
	}

	// ピンバッチ用画像
	public void LoadPinbatchThumbnail( int _id = 0, int _level = 0, bool forceLoad = false )
	{
		// とりあえず画像を取得する
		PinbatchMasterData data = PinbatchMasterData.GetMasterDataByLevel( _id, _level );
		// Resolves the pinbatch id from master data by (_id, _level); the skip check below
		// compares only this id, and on a skip nothing is re-applied to the targets.
		int pinbatchId = data.pinbatch_id;

		// 現在のカテゴリと読み込もうとしているカテゴリが同じならスキップ
		if( m_Kind == AppDefine.PresentKind.Pinbatch && m_Category == AppDefine.ItemCategory.None && m_Id == pinbatchId && forceLoad == false )
		{
			return;
		}

		m_Kind = AppDefine.PresentKind.Pinbatch;
		m_Category = AppDefine.ItemCategory.None;
		m_Id = pinbatchId;
		// Keeping the master id and level lets the coroutine build the file name without another
		// lookup.
		m_SubId = _id;
		m_Level = _level;
		m_LoadRequestId++;
		
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(  OnLoadThumbnail() );
	}

	//
	// 指定されたカテゴリからオブジェを非同期に読み込む
	private IEnumerator OnLoadThumbnail()
	{
		// ロードするパス
		Sprite thumbnailSprite = null;
		// Captured before the first yield; compared at the end to detect a newer request.
		int requestId = m_LoadRequestId;
		switch( m_Kind )
		{
			case AppDefine.PresentKind.Card:
			{
				CardMasterData masterData = CardMasterData.GetMasterData( m_Id );

					// The default card icon is shown at once and remains if the id is invalid or
					// the bundle load fails.
					thumbnailSprite = ObjectDataGetUtils.LoadDefaultCardIcon();
                    SetSprite( thumbnailSprite );

				// Loads only for a positive id whose master data matches; otherwise yield break
				// leaves the default icon and skips the final request check.
				if( 0 < m_Id && masterData.CardId == m_Id )
				{
					yield return null;

					// アプリでダウンロードしてある場合ダウンロードしたものを使用する.
					string		fileName 	= string.Format( CARD_THUMBNAIL_NAME, masterData.CardId );
					bool		isLoading = true;

					SingletonBase<AssetBundleLoadHelper>.GetInstance().Load<Sprite>(
						string.Format( CARD_THUMBNAIL_PATH , masterData.IpId) ,
						fileName, ( sprite, success ) =>
						{
							if( success == true )
							{
								thumbnailSprite = sprite;
							}

							isLoading = false;
						});

					// Waits frames until the load callback clears isLoading; on failure
					// thumbnailSprite still holds the default icon.
					while( isLoading == true )
					{
						yield return null;
					}
				}
				else
				{
					yield break;
				}
				break;
			}
			case AppDefine.PresentKind.Item:
			{
				// 今はそのまま読み込む
					thumbnailSprite = ItemIconLoader.GetIconSprite( m_Category, m_Id );
				break;
			}
			case AppDefine.PresentKind.Pinbatch:
			{
				string spritePath;
				string spriteName;

					// Clears the targets while the pinbatch loads.
					SetSprite(null);

				yield return null;

				// When reached through LoadThumbnail, m_SubId is 0, so the master id and level
				// come from the pinbatch id; if data.id is not positive they stay 0.
				if( m_SubId <= 0 )
				{
					PinbatchMasterData data = PinbatchMasterData.GetMasterDataByPinbatchId( m_Id );

					if( 0 < data.id )
					{
						// ピンバッチマスターID取得.
						m_SubId = data.id;
						m_Level = data.level;
					}

				}

				// PINBATCH_PATH has no placeholder, so spritePath is "Pinbatch"; m_SubId 12 with
				// level 3 gives name "pb_0012_3" and asset path "Pinbatch/pb_0012_3".
				spritePath = string.Format( PINBATCH_PATH, m_SubId );
				spriteName = string.Format( PINBATCH_NAME, m_SubId, m_Level );

				bool isLoading = true;

				SingletonBase<AssetBundleLoadHelper>.GetInstance().Load<Sprite>(
					spritePath + "/" + spriteName,
					spriteName, spritePath, ( sprite, success ) =>

					{
						if( success == true )
						{
							thumbnailSprite = sprite;
						}

						isLoading = false;
					});

				while( isLoading == true )
				{
					yield return null;
				}

				break;
			}
			case AppDefine.PresentKind.IPMap:
			{
                // ここでは取得できないので上位で取得.
                thumbnailSprite = null;

				break;
			}
			case AppDefine.PresentKind.PartsSmall:
			case AppDefine.PresentKind.PartsLarge:
			{
					// Targets are cleared before loading; the early yield break exits below leave
					// them empty.
					SetSprite(null);

					yield return null;

					// パーツか.
					MapLocationObjectMasterData	locObjectData = MapLocationObjectMasterData.GetMasterData( m_Id );

					if( locObjectData == null )
					{
						yield break;
					}

					// パーツか地形か.
					MapLocationMasterData		locData = MapLocationMasterData.GetMasterDataByType( locObjectData.Type );

					if( locData == null )
					{
						yield break;
					}

					// ロードするパス.
					string bundleName;
					string path;
					string name;

					bundleName = CUSTOM_PARTS_BUNDLE_NAME;
					path       = string.Format( CUSTOM_PARTS_PATH , locObjectData.SeriesId );
					name       = string.Empty;

					// Bundle presence picks the name form: series 3, location 1, type 5, color 2,
					// small gives the full ".../Thumbnail/03/CustomIcon_03_01_05_02_S.png" path
					// when the bundle exists, otherwise "CustomIcon_01_05_02_S", both loaded from
					// path "MapImage/_CustomArea/Thumbnail/03".
					string					assetBundleName		= SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().GetBundleNameWithVariant( CUSTOM_PARTS_BUNDLE_NAME );
					bool					isAssetBundleExist	= SingletonDontDestroyMonoBehaviour<AssetBundleProcessor>.GetInstance().IsAssetBundleExist( assetBundleName.ToLower() );

					if( isAssetBundleExist == true )
					{
						string BasePath = ( m_Kind == AppDefine.PresentKind.PartsSmall ) ? CUSTOM_PARTS_NAME_S : CUSTOM_PARTS_NAME_L;
						name = string.Format( BasePath , locObjectData.SeriesId , locData.LocationId , locObjectData.TypeId , locObjectData.ColorId );
					}
					else
					{
						string BasePath = ( m_Kind == AppDefine.PresentKind.PartsSmall ) ? CUSTOM_PARTS_RSOURCE_NAME_S : CUSTOM_PARTS_RSOURCE_NAME_L;
						name = string.Format( BasePath , locData.LocationId , locObjectData.TypeId , locObjectData.ColorId );
					}

					bool isLoading = true;

					SingletonBase<AssetBundleLoadHelper>.GetInstance().Load<Sprite>( bundleName, name, path , (sprite, success)=>{
						
						if( success == true )
						{
							thumbnailSprite = sprite;
						}

						isLoading = false;
					} );

					while( isLoading == true )
					{
						yield return null;
					}

					break;
			}
			default:
			{
				break;
			}
		}

		// 新しいロード要求があれば結果を反映しない
		if( requestId != m_LoadRequestId )
		{
			// A stale result is dropped; targets keep what the newer request set.
			yield break;
		}

		// 読み込みに失敗したらデフォルト画像を設定しておく
		SetSprite( thumbnailSprite );
	}
	
	//
	// 読み込んだSpriteをセット
	// ロード直後設定するほか、読み込み済みのSpriteを再設定するためにこちらも使う
	private void SetSprite( Sprite spr )
	{
		// Rendererがセットされている場合は画像を反映
		// 新規読み込み・読み込み済みのSpriteを再設定する、どちらの場合もこちらが呼ばれる
		m_ThumbnailSprite = spr;
		// AppRenderer receives the sprite even when it is null.
		if( m_TargetRenderer != null )
		{
			m_TargetRenderer.SetSprite( spr , false );
		}

		if( m_TargetSpriteRenderer != null )
		{
			// A null sprite disables the SpriteRenderer and the Image instead of drawing an empty
			// one.
			m_TargetSpriteRenderer.enabled = ( spr != null );
			m_TargetSpriteRenderer.sprite = spr;
		}

		if( m_TargetImage != null )
		{
			m_TargetImage.enabled = ( spr != null );
			m_TargetImage.sprite = spr;
		}

		// コールバックが設定されていれば呼んでおく
		if( m_Callback != null )
		{
			// The callback is called with null too, e.g. for IPMap, where the caller supplies the
			// image.
			m_Callback( spr );
		}
	}

}
