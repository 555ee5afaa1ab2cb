// ゲームサーバーの代役 (stand-in for the game's server): the state it keeps for each user, saved as JSON in the data folder.
using System.Collections.Generic;

namespace GameServer
{
	/// <summary>所持カード (rows of character_list)</summary>
	public class Card
	{
		public int card_id;
		public int card_grow_exp;
		public int skill_level = 1;
		public int stock;
		public int skill_stock = 1;
		public int skill_max_stock = 1;
		public bool new_flag = true;
		public string insert_date;
	}

	/// <summary>ステージ結果 (rows of stage_list, StageStatus)</summary>
	public class StageRec
	{
		public int category, event_id, world_id, area_id, stage_id;
		public int status, reward_status, object_status, play_count, star_1, star_2, star_3, high_score;
		public bool cleared;
		public string insert_date, update_date;
	}

	/// <summary>プレゼントボックスの1件</summary>
	public class Present
	{
		public int id, kind, type, obj_kind, obj_id, obj_value, status;
		public string title, comment, insert_date, to_date;
	}

	/// <summary>購入履歴の1件 (rows of payment_history, PurchaseInfo)</summary>
	public class Purchase
	{
		public int type, obj_kind, obj_id, obj_value;
		public string date;
	}

	/// <summary>ヴィランズの出現 (VillainsEncounter)</summary>
	public class Encounter
	{
		public int id, level;
		public string limit_date;
	}

	public class User
	{
		public string user_id, crypted_user_id, user_name = "", platform_user_id = "";
		public int chara_id, tutorial_step, life, free_gem, paid_gem, pecos, main_card_id, sub_card_id, age_type;
		public string last_life_recover_date, infinity_life_end_date = "", insert_date, login_day = "", birthday = "";
		public string playing;										// puzzle_start で始めたステージのキー
		public List<string> transfer_code = new List<string>();
		public Dictionary<int, int> items = new Dictionary<int, int>();			// obj_id -> 個数
		public List<Card> cards = new List<Card>();
		public List<int> party = new List<int>();
		public Dictionary<string, StageRec> stages = new Dictionary<string, StageRec>();
		public Dictionary<int, int> guides = new Dictionary<int, int>();		// tutorial_id -> step
		public Dictionary<string, int> counters = new Dictionary<string, int>();	// stage_clear, gasha, buy, login
		public Dictionary<int, int> missions = new Dictionary<int, int>();		// mission id -> 3 受取済み
		public List<int> noticed = new List<int>();					// mission_notice_clear で通知済み
		public Dictionary<int, int> shop_bought = new Dictionary<int, int>();
		public Dictionary<int, int> event_points = new Dictionary<int, int>();
		public Dictionary<int, int> event_high = new Dictionary<int, int>();
		public Dictionary<int, int> gasha_count = new Dictionary<int, int>();
		public Dictionary<string, int> map_locations = new Dictionary<string, int>();	// "map:location" -> map_object_id
		public Dictionary<int, bool> map_objects = new Dictionary<int, bool>();		// parts obj_id -> is_new
		public List<Present> presents = new List<Present>();
		public int next_present_id = 1;
		public List<Purchase> purchases = new List<Purchase>();
		public Dictionary<int, int> event_steps = new Dictionary<int, int>();		// event_progress_update の step
		public Dictionary<string, string> rewards_received = new Dictionary<string, string>();	// "event:list:reward id" -> 受取日時
		public Dictionary<int, int> pinbatches = new Dictionary<int, int>();		// pinbatch id -> level
		public int pinbatch_id, pinbatch_level;						// プロフィールに付けたピンバッジとそのレベル
		public List<string> friends = new List<string>();				// user_id
		public List<string> requests_from = new List<string>();			// 届いたフレンド申請の送り手 user_id
		public Encounter encounter;
	}

	public class Store
	{
		public int next_user_id = 100001;
		public Dictionary<string, User> users = new Dictionary<string, User>();
	}
}
