using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アドベンチャースクリプトの1コマンド。スクリプトは1行1要素のテキスト:
///   "@タグ 引数1,引数2,..." はコマンド（例: "@Select はい,yes"）、
///   "*名前" はジャンプ先ラベル、"//" で始まる行と空行は無視、
///   それ以外の行は本文で、改行付きの Message になる。
/// </summary>
public class AdvCommand
{
	public enum Tag
	{
		LoadAdv,			// 別のスクリプトを読み込んで続ける (ファイル名)
		End,				// 終了

		// テキスト
		Message,			// 本文 (テキスト)
		MessageClear,		// 本文を消す
		MessageSpeed,		// 文字送り速度 (速度)
		Color,				// 文字色 (色, 無しで戻す)
		FontSize,			// 文字サイズ (サイズ, 無しで戻す)
		PlayerName,			// プレイヤー名を本文に出す
		Name,				// 名前表示 (名前)
		HideName,			// 名前を隠す
		ShowWindow,			// テキストウィンドウを出す
		HideWindow,			// テキストウィンドウを隠す

		// 待ち
		WaitTime,			// 時間待ち (秒)
		WaitTouch,			// タッチ待ち
		WaitTouchOrTime,	// タッチか時間待ち (秒)

		// キャラクター
		LoadChara,			// (ID, 名前, 表情)
		DeleteChara,		// (ID)
		SetChara,			// (ID, アンカー, x, y, 横分割, 縦分割)
		FocusChara,			// (ID)
		UnFocusChara,		// (ID)
		FadeInChara,		// (ID, 秒)
		FadeOutChara,		// (ID, 秒)
		CharaLayer,			// (ID, レイヤー)
		CharaFrontCanavs,	// (ID)
		ResetCharaCanvas,	// (ID)
		MoveChara,			// (ID, x, y, 秒)
		QuakeChara,			// (ID, 種類, 幅, 秒, 回数)
		QuakeCharaStop,		// (ID)
		ScaleChara,			// (ID, x, y, 秒)
		FlipChara,			// (ID, 0/1)

		// エフェクト
		LoadEffect,			// (ID, 名前)
		PlayEffect,			// (ID)
		SetEffect,			// (ID, レイヤー, アンカー, x, y)
		DeleteEffect,		// (ID)
		FadeInEffect,		// (ID, 秒)
		FadeOutEffect,		// (ID, 秒)

		// スキップ
		SkipOn,				// スキップボタンを出す (位置)
		SkipOff,			// スキップボタンを隠す
		SkipTo,				// スキップで止まるラベル (ラベル名)

		// 音
		BGM,				// (BGM番号)
		SE,					// (SE番号)

		// 選択肢・分岐
		Select,				// 選択肢を積む (表示文, ジャンプ先ラベル)
		SelectView,			// 積んだ選択肢を出す
		JumpLabel,			// (ラベル名)
		CheckLastArea,		// (エリアID, 最終エリアのラベル, 次エリアのラベル)

		// 画面・マップ
		FadeIn,				// (秒)
		FadeOut,			// (秒, r, g, b)
		MoveCamera,			// (x, y, サイズ)
		StartupCamera,		// (x, y, サイズ)
		PlayMapEffect,		// (アニメID, 連動オブジェクト名, フレーム数)
		SystemPause,		// 呼び出し側が再開するまで止まる
		SaveNewArea,		// (エリアID)
	}

	private const char COMMAND_MARK = '@';
	private const char LABEL_MARK = '*';
	private const string COMMENT_MARK = "//";
	private const char PARAM_SEPARATOR = ',';

	private Tag m_Tag;
	private string[] m_Param;

	public Tag CommandTag { get { return m_Tag; } }

	/// <summary>引数（無ければ null）</summary>
	public string[] CommandParam { get { return m_Param; } }

	public AdvCommand(Tag tag, string[] param)
	{
		m_Tag = tag;
		m_Param = param;
	}

	public void Release()
	{
		m_Param = null;
	}

	/// <summary>
	/// スクリプトの行からコマンド列を作る。count はコマンド数、labels はラベル表（ラベルが無ければ空）
	/// </summary>
	public static AdvCommand[] Create(string[] lines, out int count, out AdvLabel[] labels)
	{
		List<AdvCommand> commands = new List<AdvCommand>();
		List<AdvLabel> labelList = new List<AdvLabel>();

		if (lines != null)
		{
			for (int i = 0; i < lines.Length; ++i)
			{
				string line = lines[i];
				if (line == null)
				{
					continue;
				}
				string trimmed = line.Trim();
				if (trimmed.Length == 0 || trimmed.StartsWith(COMMENT_MARK, StringComparison.Ordinal))
				{
					continue;
				}

				if (trimmed[0] == LABEL_MARK)
				{
					// ラベルは次に来るコマンドを指す
					string name = trimmed.Substring(1).Trim();
					if (name.Length > 0)
					{
						labelList.Add(new AdvLabel(name, commands.Count));
					}
					continue;
				}

				if (trimmed[0] == COMMAND_MARK)
				{
					AdvCommand cmd = ParseCommand(trimmed.Substring(1), i + 1);
					if (cmd != null)
					{
						commands.Add(cmd);
					}
					continue;
				}

				// 本文（行頭の空白は残し、行末の空白だけ落とす）
				commands.Add(new AdvCommand(Tag.Message, new string[] { line.TrimEnd() + "\n" }));
			}
		}

		count = commands.Count;
		labels = labelList.ToArray();
		return commands.ToArray();
	}

	/// <summary>"タグ 引数1,引数2" を読む。知らないタグは null（警告を出して飛ばす）</summary>
	private static AdvCommand ParseCommand(string body, int lineNo)
	{
		body = body.Trim();
		int split = 0;
		while (split < body.Length && !char.IsWhiteSpace(body[split]))
		{
			++split;
		}
		string tagName = body.Substring(0, split);
		string rest = body.Substring(split).Trim();

		Tag tag;
		if (tagName.Length == 0 || char.IsDigit(tagName[0]) || !Enum.TryParse<Tag>(tagName, true, out tag))
		{
			Debug.LogWarning("AdvCommand: unknown tag '" + tagName + "' at line " + lineNo);
			return null;
		}

		string[] param = null;
		if (rest.Length > 0 && (tag == Tag.Message || tag == Tag.Name))
		{
			// 本文と名前は区切らずに1引数
			param = new string[] { rest };
		}
		else if (rest.Length > 0)
		{
			param = rest.Split(PARAM_SEPARATOR);
			for (int i = 0; i < param.Length; ++i)
			{
				param[i] = param[i].Trim();
			}
		}
		return new AdvCommand(tag, param);
	}
}
