/*
 * Shows a player's icon, name and level. In AutoMain mode, Update fills the display from the
 * player's own name, main card and skill level, until the stored icon type is Appli. The public
 * Set overloads switch the view to ManualSet and disable Update. The shared private Set either
 * loads a card thumbnail through a reused ThumbnailLoader or, when a URL is given, downloads the
 * SNS image in a coroutine. A downloaded image is applied only if that URL is still the current
 * one.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// プレイヤーのアイコンの状態を表示する
/// </summary>
public class PlayerIconViewer : MonoBehaviour
{
	public enum ViewType : byte
	{
		AutoMain = 0,							// メイン画面 変更情報を自動取得して更新する
		ManualSet,								// ランキングなど任意に制御を行う必要がある場合
	}

	[SerializeField]
	ViewType m_ViewType = ViewType.AutoMain;

	/// <summary>
	/// The icon type last applied. Update compares against it to avoid reloading every frame.
	/// </summary>
	AppDefine.UserIconType m_IconType;

	[SerializeField]
	AppImage m_CardBackImage;					// カード背景

	[SerializeField]
	AppImage m_IconImage;						// 現在のアイコン情報

	ThumbnailLoader m_IconLoader;

	[SerializeField]
	Text m_PlayerName;							// プレイヤー名

	const string LEVEL_FORMAT = "Lv.{0}";
	[SerializeField]
	Text m_CardLevel;							// スキルレベル（Lvで定型です）

	/// <summary>
	/// アイコンイメージ
	/// </summary>
	public AppImage IconImage { get { return m_IconImage; } }

	/// <summary>
	/// 現在設定しているカードID 
	/// </summary>
	public int m_CardId { get; private set; }

	/// <summary>
	/// スキルレベル 
	/// </summary>
	public int m_SkillLevel { get; private set; }

	/// <summary>
	/// SNSのアイコンURL FBとTwitterで反映
	/// </summary>
	public string m_SnsIconUrl { get; private set; }

	protected virtual void Awake()
	{
		m_CardId = -1;
		// Only AutoMain keeps Update running.
		this.enabled = (m_ViewType == ViewType.AutoMain);
	}

	protected virtual void Update()
	{
		if (m_ViewType == ViewType.ManualSet)
		{
			return;
		}

		// Update always targets Appli, so after the first apply it returns every frame until
		// something resets m_IconType.
		var iconType = AppDefine.UserIconType.Appli;

		if (m_IconType == iconType)
		{
			return;
		}

		SetSelfIconType(iconType);
	}

	private void SetSelfIconType(AppDefine.UserIconType iconType)
	{
		string name = string.Empty;
		string iconUrl = string.Empty;
		int cardId = -1;
		// The Twitter and Facebook cases keep these defaults, giving an empty name, level 1 and,
		// since cardId is -1, the card 0 thumbnail.
		int skillLv = 1;

		switch (iconType)
		{
			// 自身が設定しているアイコン状態のカード
			case AppDefine.UserIconType.Appli:
				name = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetUserName();
				cardId = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCardId();
                skillLv = UserCardData.GetUserCardData(cardId).GetSkillLevel();
                break;

			// Twitterの設定状態を利用する場合
			case AppDefine.UserIconType.Twitter:
				break;

			// FBの状態を設定
			case AppDefine.UserIconType.Facebook:
				break;
		}

		// 統一ロードを行ってアイコンの情報を更新する
		m_IconType = iconType;
		Set(name, cardId, skillLv, iconUrl, null);
	}

	#region 見た目の制御(任意に行う)
	/// <summary>
	/// カード情報から見た目を決定する 
	/// </summary>
	/// <param name="cardId">カードID </param>
	public void Set(string name, int cardId, int skillLevel)
	{
		m_ViewType = ViewType.ManualSet;			// 強制的に任意に変更する
		this.enabled = false;
		m_IconType = AppDefine.UserIconType.None;	// アイテムアイコンの状態は無し

		Set(name, cardId, skillLevel, null, null);
	}

	/// <summary>
	/// URL指定から見た目を決定する 
	/// </summary>
	/// <param name="name">名前</param>
	/// <param name="iconUrl">画像アドレス</param>
	/// <param name="id">識別ID</param>
	public void Set(string name, string iconUrl, string id)
	{
		m_ViewType = ViewType.ManualSet;			// 強制的に任意に変更する
		this.enabled = false;
		m_IconType = AppDefine.UserIconType.None;	// アイテムアイコンの状態は無し

		// With no card, -1 is passed and level 1 is shown.
		Set(name, -1, 1, iconUrl, id);
	}

	private void Set(string name, int cardId, int skillLevel, string iconUrl, string id)
	{
		SetName(name);
		SetSkillLevel(skillLevel);

		m_CardId = cardId;
		// Stored before loading starts, so SetupSNSIcon can tell whether a later Set replaced the
		// URL.
		m_SnsIconUrl = iconUrl;

		if (string.IsNullOrEmpty(iconUrl))
		{
			// Negative card ids fall back to card 0.
			if (cardId < 0)
			{
				// 取得カードID不正
				cardId = 0;
			}

			// The loader is created once and reused. Its callback applies the sprite through
			// SetIcon.
			if (m_IconLoader == null)
			{
				m_IconLoader = new ThumbnailLoader();
				m_IconLoader.SetCallback(SetIcon);
			}

			// カード情報からアイコン情報を取得する
			m_IconLoader.LoadThumbnail(AppDefine.PresentKind.Card, AppDefine.ItemCategory.None, cardId);
		}
		else
		{
			this.enabled = true;
			// 通信してSNSのアイコンを取得する
			StartCoroutine(SetupSNSIcon(id, iconUrl));
		}
	}

	/// <summary>
	/// The name parameter receives the id. The download key is the first 8 Base64 characters of the
	/// SHA-512 hash of id plus URL, stored under "SNS".
	/// </summary>
	private IEnumerator SetupSNSIcon(string name, string url)
	{
		// URLから一意IDを作るコード
		HashAlgorithm sha512 = new SHA512Managed();
		byte[] hashValue = sha512.ComputeHash(Encoding.UTF8.GetBytes(name + url));
		name = Convert.ToBase64String(hashValue);
		name = name.Substring(0, 8);

		string dname = "SNS";
		var handler = ImageDownloader.Manager.Download(name, dname, url);
		// Polls once per frame until the download handler finishes.
		while (!handler.IsFinish)
		{
			yield return new WaitForEndOfFrame();
		}

		// The image is dropped if the download failed or if a newer Set changed the URL in the
		// meantime.
		if (!handler.IsSucceed || m_SnsIconUrl != url)
		{
			yield break;
		}

		SetIcon(handler.SpriteData);
	}
	#endregion

	#region 基礎適用関数
	/// <summary>
	/// アイコンの変更を行う
	/// </summary>
	/// <param name="sp"></param>
	protected virtual void SetIcon(Sprite sp)
	{
		if (IconImage != null)
		{
			// アイコンの指定が存在する場合
			IconImage.SetSprite(sp, false);
		}
	}

	/// <summary>
	/// プレイヤー名称の設定
	/// </summary>
	protected void SetName(string text)
	{
		if (m_PlayerName != null)
		{
			m_PlayerName.text = text;
		}
	}

	/// <summary>
	/// スキルレベルの適用 
	/// </summary>
	protected void SetSkillLevel(int level)
	{
		m_SkillLevel = level;
		if (m_CardLevel != null)
		{
			// Levels of zero or below blank the label, as Reset does with 0. Level 3 shows "Lv.3".
			if (level <= 0)
			{
				m_CardLevel.text = string.Empty;
			}
			else
			{
				m_CardLevel.text = string.Format(LEVEL_FORMAT, level);
			}
		}
	}

	/// <summary>
	/// 再初期化を行う 
	/// </summary>
	protected virtual void Reset()
	{
		// Unity also calls a method named Reset when the component is reset in the editor.
		m_CardId = 0;
		SetIcon(ObjectDataGetUtils.LoadDefaultCardIcon());
		SetName(string.Empty);
		SetSkillLevel(0);
	}
	#endregion
}
