/*
 * Keeps UI strings in a static array with one slot per Keywords member. Initialize fills it from a
 * JSON text resource through LoadFromResource. LoadFromAssetBundle can later overwrite slots from
 * the SystemTextMasterData record held by MasterDataManager, and then it unloads that record. Both
 * paths go through UpdateMasterData, which matches dictionary keys to keyword names. GetText reads
 * a slot and gives an empty string when it is unset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class SystemTextManager : SingletonMonoBehaviour<SystemTextManager>
{
	private const string RESOURCE_FILE_PATH = "Data";
	private const string RESOURCE_FILE_NAME = "SystemTextMasterData";

	/// <summary>
	/// Each member name is the key looked up in the text dictionary, and its value is the array
	/// index. Renaming a member changes which key it reads, and inserting one shifts the indexes of
	/// the members after it.
	/// </summary>
	public enum Keywords
	{
		btn_yes,
		btn_no,
		btn_ok,
		btn_close,
		btn_back,
		btn_setting,
		friend,
		btn_search,
		btn_send_heart,
		btn_send_heart_all,
		btn_friend_accept,
		btn_friend_request,
		confirm,
		msg_send_heart,
		msg_send_heart_all,
		err_invalid_id,
		fundsettlement,
		friend_request,
		msg_confirm_friend_request,
		msg_confirm_gacha_request,
		gem_purchase,
		msg_gem_purchase_confirm,
		specifiedtrading,
		btn_purchase,
		management_info,
		msg_app_update_to_title,
		http_error,
		msg_to_title,
		msg_retry,
		check_no_info_today,
		check_no_info_severaldays,
		shop_title,
		msg_item_purchase_confirm,
		msg_lack_gem,
		msg_lack_heart,
		life_purchase,
		msg_life_purchase_confirm,
		msg_life_inf_purchase_confirm,
		btn_request_heart,
		mission,
		name_change,
		btn_on,
		btn_off,
		notification,
		msg_notification,
		present,
		btn_present_get,
		btn_present_allget,
		btn_change,
		card_change,
		shop,
		profile,
		purchase_history,
		stage_clear,
		btn_next_stage,
		btn_once_again,
		msg_continue,
		stage_failed,
		btn_giveup,
		btn_retry_stage,
		msg_purchase_puzzle_item,
		stage_title,
		btn_next,
		gacha,
		vip_purchase,
		sns,
		msg_sns_detail,
		btn_login,
		btn_logout,
		btn_start_stage,
		area_title,
		btn_go,
		support,
		terms,
		inquirty,
		help,
		msg_vip_purchase_confirm,
		infomation,
		msg_already_friend,
		msg_send_friend_request,
		btn_ip_help,
		btn_complist,
		btn_party_set,
		tutorial_title,
		btn_return_map,
		star_get_comp,
		stage_clear_comp,
		msg_star_get_comp,
		msg_stage_clear_comp,
		btn_reload,
		btn_start_villains,
		villains_stage,
		support_member_select,
		party,
		villains_appear_time,
		friend_applying,
		friend_highscore_ranking,
		fmt_rank,
		btn_withdrawal_accept,
		msg_friend_accept,
		msg_withdrawal_accept,
		msg_friend_accept_request,
		title_friend_request,
		title_friend_accept,
		msg_withdrawal,
		title_withdrawal,
		btn_present_history,
		btn_sort_new,
		btn_sort_old,
		title_present,
		btn_all,
		btn_other,
		btn_pecos,
		btn_item,
		btn_magic_card,
		msg_get_present,
		btn_present_unacquired,
		msg_get_all_present,
		title_present_sort,
		btn_filter,
		card,
		mission_btn_achievement,
		mission_btn_weekly,
		mission_daily,
		mission_btn_unsolved,
		mission_btn_resolved,
		compensation,
		btn_retire,
		magicalrod,
		magicalshovel,
		skillmax,
		mission_btn_challenging,
		present_notimelimit,
		pinbatch,
		pinbatch_list,
		pinbatch_hint,
		pinbatch_set,
		login_bonus,
		login_bonus_select,
		login_bonus_get_item,
		login_bonus_get_item_to_presentlist,
		login_bonus_get_item_campaign,

		drop_self_comp,
		drop_friend_comp,
		copyright,
		privacy_policy,
		present_get_item_failure,
		present_get_all_item_failure,
		link_setting,
		btn_link,
		btn_cancel,
		msg_sns_sub_detail,
		linked,
		transfer,
		btn_transfer,
		msg_transfer_detail,
		msg_transfer_sub_detail,
		msg_transfer_by_jalrivia,
		msg_transfer_by_facebook,
		msg_transfer_by_twitter,
		jalrivia,
		facebook,
		twitter,

		mst_stage_clear_comp_detail,
		purchased,
		used,
		gem,
		gem_info,
		heart,
		heart_info,
		item,

		mst_event_point_reward_detail,
		nationwide_ranking,
		drop_stage_title,
		villains_encount,
		msg_sns_main_detail,
		msg_confirm_use,
		name_insert,
		puzzle_retry,
		puzzle_retire,
		stage_target,
		gacha_scene_title,
		gacha_premium_card,
		gacha_pickup_card,
		gacha_flower_card,

		review_title,
		review_body_text,
		review_review_button,
		review_later_button,
		review_dont_show_button,

		sns_takeover_explanation_title,
		sns_takeover_title,
		sns_link_remove,

		card_skill_level,
		card_stock,
		card_sell_stock,
		card_sell_card,
		card_scene_title,
		card_medal_num,
		sns_link_remove_btn,
		sns_link_failed,
		sns_link_failed_text,

		stage_start_guide_title,
		stage_start_guide_text,
		birthday_input_title,
		birthday_input_text,
		birthday_confirm_title,
		birthday_confirm_text,
		birthday_input_error_text,
		friend_ranking,
		friend_ranking_bonus,
		friend_ranking_bonus_title,
		unregisterd,
		card_sell_result_text,
		title_mail_info,
		btn_already_send_heart,
		btn_main_setting,
		card_stock_info,
		msg_continue_with_skill,

		msg_app_quit,
		msg_confirm_gacha_ticket_request,
		msg_event_end,
		shop_recovery,
		shop_purchase,
		heart_shop_recover_all,
		heart_shop_text,
		shovel_shop_text,
		pickel_shop_text,
		item_purchase_tab,
		gem_purchase_tab,
		card_exchange_tab,
		card_trade_caution_text,
		gem_num,
		gem_caution,
		btn_synthesis,
		btn_event,
		btn_maintenance,
		no_friend,
		no_accepting_friend,
		no_requesting_friend,
		no_cooperation_sns,
		no_info,
		no_event_info,
		no_maintenance_info,
		no_purchase_history,
		medal_exchange_title,
		msg_card_new,
		msg_card_lvup,
		msg_card_stock,
		msg_card_synth,

		minor_gem_cation,
		minor_gem_limit,

		msg_asset_update_to_title,
		msg_maintenance_to_title,
		btn_back_to_map,
		age_limit_info,
		stage_list_title,
		stage_list_title_2line,
		current_quest_title,
		current_no_quest,
		change_gachaScebe_button,
		card_chage_num,
		return_title_check,
		no_compensation,
		msg_http_error_to_title,
		msg_http_error_net_to_title,
		msg_http_error_get_gasha_list,
		msg_http_error_net,
	
		paid_gem_limit_title,
		paid_gem_limit_text,

		friend_release_confirm_title,
		friend_release_confirm_text,
		friend_release_title,
		friend_release_text,

		sns_btn_description_title,
		sale_time_format,
		drop_point_self,
		drop_point_friends,
		msg_drop_get_comp,
		drop_comp,
		send_to_presentbox,
		no_pinbatch,
		msg_no_pinbatch,

		btn_friend_reject,
		title_friend_reject,
		body_friend_reject,
		accespt_friend_reject,

		title_skill_detail,
		title_pinbatch_guide,

		title_skillup_guide,
		filter_text_all,
		filter_text_not_all,

		point_event_user_currency,
		point_event_total_currency,
		point_event_insentive_complete,
		point_event_insentive_get,
		point_event_no_insentive,
		point_event_end,
		point_event_end_point_warn,
		point_event_no_map_object_get,
		point_event_pointget_emphasize,
		point_event_pointget_emphasize2,

		medal_guide,

		point_event_parts_clear,

		heart_shop_supplement_text,

		present_get_all_item_revice_over,
		msg_get_present_all,
		Important_info,

		// 末尾
		max
	}
	/// <summary>
	/// Sized by Keywords.max and static, so the texts are shared by every caller and survive
	/// Release.
	/// </summary>
	static string[] m_TextLists = new string[(int)Keywords.max];	// テキストデータ
	static int m_TextNum = (int)Keywords.max;						// テキスト数


	private bool m_IsPrepared = false;

	public bool IsPrepared { get { return m_IsPrepared; } }

	public static void LoadFromResource()
	{
		Log.i(" >>>>> SystemTextManager LoadFromResource()", "purple");

		AppTextFile appTextFile = FileManager.ReadText(RESOURCE_FILE_PATH, RESOURCE_FILE_NAME);
		// A missing file or missing lines leave the texts unchanged.
		if (appTextFile == null || appTextFile.texts == null) return;

		AppUtils.ClearCommonStringBuilder();
		// The file's lines are joined with line breaks into one JSON string using the shared
		// builder, which is cleared before and after so no other text gets mixed in.
		foreach (var line in appTextFile.texts)
		{
			AppUtils.CommonStringBuilder.AppendLine(line);
		}
		string jsonText = AppUtils.CommonStringBuilder.ToString();
		AppUtils.ClearCommonStringBuilder();

		if (string.IsNullOrEmpty(jsonText)) return;

		try
		{
			// The JSON must be an array whose first element is an object mapping keyword names to
			// strings. For example, [{"btn_ok":" OK "}] stores "OK" in slot 2. Other elements are
			// ignored.
			var obj = (IList)Json.Deserialize(jsonText);
			if (obj != null && obj.Count > 0)
			{
				UpdateMasterData((Dictionary<string, object>)obj[0]);
			}
		}
		catch (System.Exception e)
		{
			// Parse and cast errors, including a non-array root or a non-object first element, are
			// logged and swallowed, leaving earlier texts in place.
			Log.i(" SystemTextManager LoadFromResource() Error : " + e.ToString());
		}
	}

	public static void LoadFromAssetBundle()
	{
		Log.i (" >>>>> SystemTextManager LoadFromAssetBundle()", "purple");
		// The record is read as a list whose first element is a SystemTextMasterData carrying the
		// text dictionary.
		IList serverList = (IList)MasterDataManager.GetInstance ().GetMasterRecord (MasterDataType.SystemTextMasterData);

		if (serverList != null && serverList.Count > 0)
		{
			// When the record is missing or empty nothing is overwritten, but the record is still
			// unloaded afterwards.
			UpdateMasterData(((SystemTextMasterData)serverList[0]).TextDict);
		}

		// サーバーマスターデータは利用しないのでアンロード
		MasterDataManager.GetInstance().UnLoadMaster (MasterDataType.SystemTextMasterData);
	}

	public static void UpdateMasterData(Dictionary<string, object> dict)
	{
		if (dict == null) return;

		// Only keys that match a keyword name are used. Other keys are ignored, and keywords
		// absent from the dictionary keep their earlier text, so a partial dictionary updates just
		// those slots.
		foreach (Keywords keyword in System.Enum.GetValues (typeof(Keywords)))
		{
			string keywordText = keyword.ToString();
			if (dict.ContainsKey(keywordText))
			{
				// The value must be a string; anything else throws here, which LoadFromResource
				// catches and LoadFromAssetBundle does not. Surrounding whitespace is trimmed.
				m_TextLists[(int)keyword] = ((string)dict[keywordText]).Trim();
			}
		}
	}
	
	public static string GetText(Keywords keyword)
	{
		// Values at or past max and slots never filled give an empty string rather than null.
		if ((int)keyword >= m_TextNum) return string.Empty;
		if (m_TextLists[(int)keyword] == null) return string.Empty;
		
		return m_TextLists[(int)keyword];
	}

	override protected void Initialize()
	{
		LoadFromResource ();
		// IsPrepared turns true once the resource load has been attempted, even if the file was
		// missing or parsing failed.
		m_IsPrepared = true;
	}
	
	override protected void Release()
	{
		// Only the flag is reset; the static texts stay loaded.
		m_IsPrepared = false;
	}
}
