/*
 * Types scenario message text into a UI text a few characters per second, driven by a queue of
 * commands. AddTextCommand enqueues a command. When nothing is being typed, NextTextCommand
 * consumes the queue up to the next message or wait command, applying clears, speed changes and
 * color or size tags along the way. Update then reveals the pending text by elapsed time and calls
 * NextTextCommand again once it is fully shown. m_ViewText holds the committed text with its
 * opening tags, m_SendText the text being typed, and m_TagList the closing tags still owed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ADVパートのテキスト表示処理
/// </summary>
public class AdvTextViewer : MonoBehaviour
{
	/// <summary>コンソールで横に広げるかのフラグ</summary>
	[SerializeField]
	private bool m_IsFrameSideExpand = false;

	/// <summary>色付けタグ</summary>
	private const string CHANGE_COLOR_TAG = "<color={0}>";
	/// <summary>色付けの終了タグ</summary>
	private const string CHANGE_COLOR_END_TAG = "</color>";
	/// <summary>フォントサイズ変更タグ</summary>
	private const string CHANGE_SIZE_TAG = "<size={0}>";
	/// <summary>フォントサイズ変更タグ</summary>
	private const string CHANGE_SIZE_END_TAG = "</size>";
	/// <summary>改行トリムに使う記号のリスト</summary>
	private static readonly char[] CHANGE_LINE_TRIM = { "\n".ToCharArray()[0] };

	/// <summary>メッセージ枠のデフォルトサイズ</summary>
	[SerializeField]
	private Vector2 m_DefaultFrameSize = new Vector2(640.0f, 256.0f);
	/// <summary>テキストの表示切替に使うグループ</summary>
	[SerializeField]
	private CanvasGroup m_TextGroup;
	/// <summary>テキスト</summary>
	[SerializeField]
	private Text m_Text;
	/// <summary>テキスト送りを待つ際に表示する画像</summary>
	[SerializeField]
	private AdvTouchNavi m_TouchNavi;
	/// <summary>名前欄用オブジェクト</summary>
	[SerializeField]
	private AdvNamePlate m_NamePlate;
	/// <summary>1秒間に表示する文字数</summary>
	[Header("1秒間に表示する文字数")]
	[SerializeField]
	private float m_TextViewSpeed = 4.0f;

	/// <summary>送り開始からの経過時間</summary>
	private float m_PlayTime;
	/// <summary>未処理コマンド数</summary>
	private int m_CommandLength;

	/// <summary>文字列用ビルダー</summary>
	private System.Text.StringBuilder m_Builder = new System.Text.StringBuilder();
	/// <summary>送りに使用する文字列</summary>
	private string m_SendText = string.Empty;
	/// <summary>ビューに登録済みの文字列</summary>
	private string m_ViewText = string.Empty;
	/// <summary>{m_CommandLength}分のデータを持つ</summary>
	private List<AdvCommand> m_Commands = new List<AdvCommand>();
	/// <summary>表示文字列に使用している現在のタグ</summary>
	private List<string> m_TagList = new List<string>();
	/// <summary>メッセージ枠広げる用</summary>
	public int FrameWidth
	{
		// With side expansion the reported width is the screen width from DisplaySetting, not the
		// rect's own width.
		get { return m_IsFrameSideExpand ? DisplaySetting.ScreenWidth : (int)((RectTransform)this.gameObject.transform).rect.width; }
	}

	/// <summary>
	/// メッセージ枠縮小用
	/// </summary>
	public int FrameHeight
	{
		get { return (int)((RectTransform)this.gameObject.transform).rect.height; }
	}

	/// <summary>タッチ操作待ち中</summary>
	public bool IsWaitingTouch { get; private set; }
	/// <summary>送り再生中</summary>
	public bool IsSending { get; private set; }

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		InitializeAnchor();

		if (m_TouchNavi != null)
		{
			m_TouchNavi.Hide();
		}
	}

	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
		if (IsSending == false)
		{
			return;
		}

		m_PlayTime += Time.deltaTime;
		// The number of characters shown is speed times elapsed time, truncated, so at 4 per
		// second after 1.3 s it is 5.
		var writeLength = (int)(m_TextViewSpeed * m_PlayTime);

		if (writeLength >= m_SendText.Length)
		{
			// Once everything is typed, the full text is committed and the queue advances.
			// IsSending stays true only if another message follows.
			IsSending = NextTextCommand(m_ViewText + m_SendText);
		}
		else
		{
			UpdateViewText(m_SendText.Substring(0, writeLength));
		}
	}

	/// <summary>
	/// フレームのアンカーを初期化する
	/// </summary>
	private void InitializeAnchor()
	{
		var ownRectTransform = (RectTransform)(this.gameObject.transform);

		if (m_IsFrameSideExpand)
		{
			ownRectTransform.anchorMin = new Vector2(0.0f, 0.0f);
			ownRectTransform.anchorMax = new Vector2(1.0f, 0.0f);
		}
		else
		{
			ownRectTransform.anchorMin = new Vector2(0.5f, 0.0f);
			ownRectTransform.anchorMax = new Vector2(0.5f, 0.0f);
		}

		// SetSizeWithCurrentAnchors accounts for the anchors, so the rect ends up at the default
		// size on both axes even when stretched horizontally.
		ownRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_DefaultFrameSize.x);
		ownRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_DefaultFrameSize.y);
	}

	/// <summary>
	/// 表示文字列更新
	/// </summary>
	/// <param name="addText">送りで追加するテキスト</param>
	private void UpdateViewText(string addText)
	{
		// 文字列更新
		m_Builder.Length = 0;
		m_Builder.Append(m_ViewText);
		m_Builder.Append(addText);

		// タグを適用
		var tagListLn = m_TagList.Count;
		// Closing tags are appended newest first so nesting stays valid. Opening color then size
		// gives </size></color>, which keeps a partly typed string's markup balanced.
		for (var i = tagListLn - 1; i >= 0; i--)
		{
			m_Builder.Append(m_TagList[i]);
		}

		if (m_Text != null)
		{
			m_Text.text = m_Builder.ToString();
		}
	}

	/// <summary>
	/// 表示文字列の初期化
	/// </summary>
	private void ClearViewText()
	{
		if (m_Text != null)
		{
			m_Text.text = string.Empty;
		}

		m_Builder.Length = 0;

		m_SendText = string.Empty;
		m_ViewText = string.Empty;
		m_TagList.Clear();
	}

	/// <summary>
	/// クリア
	/// </summary>
	public void Clear()
	{
		ClearViewText();
		if (m_TouchNavi != null)
		{
			m_TouchNavi.Hide();
		}

		IsWaitingTouch = false;
		IsSending = false;
		m_PlayTime = 0;
		m_Commands.Clear();
		m_CommandLength = 0;
	}

	/// <summary>
	/// 表示開始
	/// </summary>
	public void Show()
	{
		if (m_TextGroup != null)
		{
			m_TextGroup.alpha = 1.0f;
			m_TextGroup.blocksRaycasts = true;
		}
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		if (m_TextGroup != null)
		{
			m_TextGroup.alpha = 0.0f;
			m_TextGroup.blocksRaycasts = false;
		}
	}

	/// <summary>
	/// 名前欄設定
	/// </summary>
	/// <param name="name">名前</param>
	public void SetNamePlate(string name)
	{
		if (m_NamePlate == null)
		{
			return;
		}

		if (string.IsNullOrEmpty(name))
		{
			m_NamePlate.Hide();
		}
		else
		{
			m_NamePlate.Show(name);
		}
	}

	/// <summary>
	/// 表示速度を変更する
	/// </summary>
	/// <param name="speed">新しい表示速度</param>
	public void ChangeTextSpeed(float speed)
	{
		if (speed <= 0.0f)
		{
			// A speed of zero or below is replaced by 1, so Update's time-based count always
			// grows.
			speed = 1.0f;
		}

		m_TextViewSpeed = speed;
	}

	/// <summary>
	/// テキスト用のコマンドを追加して再生（文字の後にコマンドを付与された場合はキューに追加しておいて、一つ目の文字列送り終了後に再生する仕組みにしてます）
	/// </summary>
	/// <param name="cmd">再生をリクエストするコマンド</param>
	public void AddTextCommand(AdvCommand cmd)
	{
		m_Commands.Add(cmd);
		m_CommandLength++;

		// The waiting flag is raised as soon as a wait command is queued, before the queue reaches
		// it.
		if (cmd.CommandTag == AdvCommand.Tag.WaitTouch ||
			cmd.CommandTag == AdvCommand.Tag.WaitTouchOrTime)
		{
			IsWaitingTouch = true;
		}

		// While typing, the command only waits in the queue, and Update reaches it when the
		// current text finishes.
		if (IsSending)
		{
			return;
		}

		IsSending = NextTextCommand(m_ViewText);
	}

	/// <summary>
	/// 次に送る文字列の作成
	/// </summary>
	/// <param name="nowViewText">現在の文字列</param>
	/// <returns>次に送るテキストがあるならtrue</returns>
	private bool NextTextCommand(string nowViewText)
	{
		// 文字列を初期化
		m_Builder.Length = 0;
		// The builder starts from the text committed so far. Tags and clears applied below change
		// it before it becomes the new m_ViewText.
		m_Builder.Append(nowViewText);

		m_ViewText = string.Empty;
		m_SendText = string.Empty;
		IsSending = false;
		m_PlayTime = 0.0f;
		var exitLoop = false;

		// 文字列の送りが発生するまでバッファを送る（ついでに各種コマンドもここで処理されます）
		while (exitLoop == false && m_CommandLength > 0)
		{
			// リストの先頭を処理してリストから抜き出します
			var cmd = m_Commands[0];
			// Commands are consumed from the front in order, and m_CommandLength must stay equal
			// to m_Commands.Count.
			m_Commands.RemoveAt(0);
			m_CommandLength--;

			switch (cmd.CommandTag)
			{
			case AdvCommand.Tag.Message:
				{
					// 文字列の送りを発動します
					if (cmd.CommandParam != null &&
						cmd.CommandParam.Length > 0)
					{
						m_SendText = cmd.CommandParam[0];
					}

					// 上記以下を処理したら直ちに送りを開始する為、文字列の送りが発生したのだからループを終了する
					exitLoop = true;
					break;
				}

			case AdvCommand.Tag.PlayerName:
				{
					// 文字列の送りを発動します
					m_SendText = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetUserName();
					if (string.IsNullOrEmpty(m_SendText))
					{
						// A fixed fallback name is typed when the stored user name is empty.
						m_SendText = "あなた";
					}

					// 上記以下を処理したら直ちに送りを開始する為、文字列の送りが発生したのだからループを終了する
					exitLoop = true;
					break;
				}

			case AdvCommand.Tag.MessageClear:
				{
					// 文字列をクリアするので、現在表示している文字列ものは無いことにする
					ClearViewText();
					// ClearViewText also empties the builder and the tag list, so text and open
					// tags gathered before this command are dropped.
					break;
				}

			case AdvCommand.Tag.MessageSpeed:
				{
					// 表示速度を変更する（次に表示する文字列から効果が適用されます）
					ChangeTextSpeed(AppUtils.StringToFloat(cmd.CommandParam[0], 0.0f));
					break;
				}

			case AdvCommand.Tag.Color:
				{
					// 文字の色を変更する（値がなければ終了タグ）
					if (cmd.CommandParam != null &&
						cmd.CommandParam.Length > 0)
					{
						// 開始タグと終了タグを積む
						m_Builder.Append(string.Format(CHANGE_COLOR_TAG, cmd.CommandParam[0]));
						// The matching end tag is remembered so UpdateViewText can close it while
						// text is still being typed.
						m_TagList.Add(CHANGE_COLOR_END_TAG);
					}
					else if (m_TagList.Contains(CHANGE_COLOR_END_TAG))
					{
						// まだ終了していないタグなら閉じる
						m_TagList.Remove(CHANGE_COLOR_END_TAG);
						// This closes the open color in the committed text and drops it from the
						// owed list. An empty parameter with no open color does nothing.
						m_Builder.Append(CHANGE_COLOR_END_TAG);
					}
					break;
				}

			case AdvCommand.Tag.FontSize:
				{
					// 文字の大きさを変更する（値がなければ終了タグ）
					if (cmd.CommandParam != null &&
						cmd.CommandParam.Length > 0)
					{
						// 開始タグと終了タグを積む
						m_Builder.Append(string.Format(CHANGE_SIZE_TAG, cmd.CommandParam[0]));
						m_TagList.Add(CHANGE_SIZE_END_TAG);
					}
					else if (m_TagList.Contains(CHANGE_SIZE_END_TAG))
					{
						// まだ終了していないタグなら閉じる
						m_TagList.Remove(CHANGE_SIZE_END_TAG);
						m_Builder.Append(CHANGE_SIZE_END_TAG);
					}
					break;
				}

			case AdvCommand.Tag.WaitTouch:
			case AdvCommand.Tag.WaitTouchOrTime:
				{
					if (m_TouchNavi != null)
					{
						// タッチ操作待ち表示
						m_TouchNavi.Show();
					}

					// ここから先には進まず、処理を抜ける
					exitLoop = true;
					// The loop stops here with nothing to type, so the method returns false and
					// typing halts until the next call.
					break;
				}
			}
		}

		m_ViewText = m_Builder.ToString();
		if (m_TouchNavi != null && m_TouchNavi.IsShowing)
		{
			// While the wait marker is shown, trailing newlines are trimmed from the committed
			// text.
			m_ViewText = m_ViewText.TrimEnd(CHANGE_LINE_TRIM);
		}

		UpdateViewText(string.Empty);
		// Returns true only when a message produced text to type; a clear, speed or tag command
		// alone gives false.
		return string.IsNullOrEmpty(m_SendText) == false;
	}

	/// <summary>
	/// 文字送り中なら全文字表示する
	/// </summary>
	public void SkipTextCommand()
	{
		// Each pass commits the current text at once and moves to the next message, stopping at a
		// wait command or an empty queue. With "A", wait, "B" queued, it shows "A" and leaves "B"
		// queued.
		while (NextTextCommand(m_ViewText + m_SendText))
		{
		}

		IsSending = false;
	}

	public void OnClick()
	{
		// A click while typing completes the text. A click at the wait marker plays a sound and
		// clears everything, including any commands still queued.
		if (IsSending)
		{
			SkipTextCommand();
		}
		else if (m_TouchNavi != null && m_TouchNavi.IsShowing)
		{
			SingletonMonoBehaviour<SoundManager>.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_TabChange, 0);
			Clear();
		}
	}
}
