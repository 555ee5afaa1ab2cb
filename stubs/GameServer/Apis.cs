// ゲームサーバーの代役 (stand-in for the game's server): one small handler per API. Each reads what the client sent
// (c.P) and the user's state (c.User), changes the state, and returns api_return[api] with the field names that the
// matching *ResponseParam / model class reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>1 API 呼び出しの文脈</summary>
	public class Ctx
	{
		public DateTime Now;
		public User User;
		public JsonObject P;

		/// <summary>AppDefine.EventType の並び。StageRewardRequestParam などは category を enum のまま送るので名前で届く</summary>
		static readonly string[] CATEGORIES = { "None", "Tutorial", "Normal", "Drop", "IP", "Villains", "Point", "Infinity" };

		public bool Has(string k) { return P[k] != null; }
		public int I(string k, int d = 0)
		{
			int named = k == "category" ? Array.IndexOf(CATEGORIES, S(k)) : -1;
			return named >= 0 ? named : Apis.Int(P[k], d);
		}
		public string S(string k) { return P[k] == null ? "" : P[k].ToString(); }
		public List<int> L(string k)
		{
			JsonArray a = P[k] as JsonArray;
			if (a != null) return a.Select(x => Apis.Int(x, 0)).ToList();
			return Has(k) ? new List<int> { I(k) } : new List<int>();
		}
	}

	public static class Apis
	{
		public delegate JsonNode Handler(Ctx c);

		/// <summary>ユーザーなしで答える API</summary>
		public static readonly HashSet<string> NoUser = new HashSet<string> { "app_public_check", "empty", "user_init", "transfer_do", "master_gasha_banner" };

		static JsonObject Cat { get { return Program.Catalog; } }
		static JsonObject Cfg { get { return Cat["config"].AsObject(); } }
		static int CfgI(string k) { return Int(Cfg[k], 0); }
		static int Kind(string name) { return Int(Cat["kinds"][name], 0); }
		static IEnumerable<JsonObject> Defs(string table) { return Cat[table].AsArray().Select(x => x.AsObject()); }
		static JsonObject Def(string table, int id) { return Defs(table).FirstOrDefault(d => Int(d["id"], 0) == id); }
		static string Fmt(DateTime d) { return d.ToString(Program.DATE_FORMAT); }
		static DateTime Parse(string s) { DateTime d; return DateTime.TryParse(s, out d) ? d : DateTime.MinValue; }

		public static int Int(JsonNode n, int d)
		{
			JsonValue v = n as JsonValue;
			if (v == null) return d;
			long l; double x; bool b; string s; int i;
			if (v.TryGetValue(out i)) return i;
			if (v.TryGetValue(out l)) return (int)l;
			if (v.TryGetValue(out x)) return (int)x;
			if (v.TryGetValue(out b)) return b ? 1 : 0;
			if (v.TryGetValue(out s) && int.TryParse(s, out i)) return i;
			return d;
		}

		static JsonArray Arr<T>(IEnumerable<T> items, Func<T, JsonNode> f) { return new JsonArray(items.Select(f).ToArray()); }
		static JsonObject Obj(int kind, int id, int value) { return new JsonObject { ["obj_kind"] = kind, ["obj_id"] = id, ["obj_value"] = value }; }

		public static readonly Dictionary<string, Handler> Table = new Dictionary<string, Handler>
		{
			// ---- 起動・ログイン
			["app_public_check"] = c => true,
			["empty"] = c => true,
			["user_init"] = UserInit,
			["greco_app_boot"] = c => { c.User.platform_user_id = c.S("platform_user_id"); DailyLogin(c); return new JsonObject(); },
			["start_up"] = c => { DailyLogin(c); return new JsonObject(); },
			["transfer_do"] = TransferDo,
			["sns_register"] = c => { string code = Sns(c) + c.S("person_id"); if (!c.User.transfer_code.Contains(code)) c.User.transfer_code.Add(code); return true; },
			["sns_remove"] = c => { c.User.transfer_code.RemoveAll(t => t.StartsWith(Sns(c))); return true; },
			["user_info"] = c => UserInfo(c.User),
			["user_tutorial"] = c =>
			{
				// step があれば進める (戻さない)。無ければ取得だけ
				if (c.I("step") > c.User.tutorial_step) c.User.tutorial_step = c.I("step");
				return new JsonObject { ["step"] = c.User.tutorial_step };
			},
			["tutorial_guide"] = c => Arr(c.User.guides, g => new JsonObject { ["tutorial_id"] = g.Key, ["tutorial_check_flag"] = true, ["step"] = g.Value }),
			["tutorial_guide_update"] = c => { c.User.guides[c.I("tutorial_id")] = c.I("step"); return true; },
			["user_profile"] = c => Profile(c.Has("user_id") && c.I("user_id") > 0 ? Program.Store.users.Values.FirstOrDefault(u => u.user_id == c.I("user_id").ToString()) ?? c.User : c.User),
			["user_profile_update"] = c => { if (c.S("name_value") != "") c.User.user_name = c.S("name_value"); if (c.I("pinbatch_id") > 0) SetPinbatch(c); return Profile(c.User); },
			["user_birthday_update"] = BirthdayUpdate,
			["user_illegal_register"] = c => true,
			["login_bonus"] = LoginBonus,
			["master_gasha_banner"] = c => Arr(Defs("gasha_banners"), b =>
			{
				var o = (JsonObject)b.DeepClone();
				o["from_date"] = Fmt(c.Now.Date.AddDays(-1)); o["to_date"] = Fmt(c.Now.Date.AddDays(365));
				return o;
			}),

			// ---- カード
			["character_list"] = c => Arr(c.User.cards, CardRow),
			["character_collection"] = c => Arr(c.User.cards, x => x.card_id),
			["character_main"] = c => new JsonObject { ["main_id"] = c.User.main_card_id },
			["character_main_update"] = c => { c.User.main_card_id = Owned(c, c.I("chara_id")); return new JsonObject { ["main_id"] = c.User.main_card_id }; },
			["character_party"] = c => Arr(c.User.party, x => x),
			["character_party_update"] = c => { c.User.party = c.L("chara_id").Select(id => id > 0 ? Owned(c, id) : 0).ToList(); return Arr(c.User.party, x => x); },
			["character_new_checked_update"] = c => { foreach (int id in c.L("chara_id")) c.User.cards.Where(x => x.card_id == id).ToList().ForEach(x => x.new_flag = false); return true; },

			// ---- アイテム
			["item_list"] = ItemList,
			["item_use"] = c =>
			{
				int id = new[] { "item_id", "obj_id", "kind", "id" }.Select(k => c.I(k)).FirstOrDefault(v => v > 0);
				Pay(c.User, Kind("item"), id, Math.Max(1, c.I("num", 1)));
				return true;
			},

			// ---- ステージ
			// 公開中の最後の通常ステージ (StageMasterData.SetReleaseNormalStageLimit がそこまでを遊べるようにする)
			["scene_info"] = c => new JsonObject { ["last_stage_id"] = CfgI("last_stage_id") },
			// ポイントのイベントのステージはノーマルのステージ (PuzzleFinish): その行はノーマルの行を、イベントの行として返す
			["stage_list"] = c =>
			{
				bool point = c.I("category") == POINT_CATEGORY;
				int category = point ? NORMAL_CATEGORY : c.I("category"), ev = point ? 0 : c.I("event_id");
				return Arr(c.User.stages.Values.Where(s => s.category == category && s.event_id == ev
					&& (c.I("world_id") <= 0 || s.world_id == c.I("world_id")) && (c.I("area_id") <= 0 || s.area_id == c.I("area_id"))), s => Labeled(StageRow(c.User, s), c.I("category"), c.I("event_id")));
			},
			["stage_update"] = c => { StageRec s = Stage(c, true); s.object_status = c.I("object_status"); return StageRow(c.User, s); },
			["puzzle_start"] = PuzzleStart,
			["puzzle_continue"] = PuzzleContinue,
			["puzzle_finish"] = PuzzleFinish,
			["stage_reward"] = StageReward,
			["stage_reward_info_list"] = c => Arr(c.User.stages.Values.Where(s => s.category == c.I("category") && s.event_id == c.I("event_id") && s.cleared), s => new JsonObject
			{
				["category"] = s.category, ["event_id"] = s.event_id, ["world_id"] = s.world_id, ["area_id"] = s.area_id, ["stage_id"] = s.stage_id,
				["reward_id"] = ClearRewards(s).Select(o => Int(o["id"], 0)).FirstOrDefault(), ["is_received"] = s.reward_status > 0, ["reward_date"] = s.reward_status > 0 ? s.update_date : "",
			}),
			["puzzle_schedule_weekly"] = c =>
			{
				DateTime monday = Week(c.Now);
				Func<int, JsonObject> week = n => new JsonObject
				{
					["category"] = c.I("category"), ["week_id"] = (int)(monday.AddDays(7 * n) - new DateTime(2017, 1, 2)).TotalDays / 7,
					["from_date"] = Fmt(monday.AddDays(7 * n)), ["to_date"] = Fmt(monday.AddDays(7 * n + 7).AddSeconds(-1)), ["is_enabled"] = n == 0,
				};
				return new JsonObject { ["current"] = week(0), ["next"] = week(1) };
			},

			// ---- ショップ (宝石・ペコスで購入。課金は失敗で返す)
			["payment_list_item"] = ShopList,
			["payment_item"] = c => Buy(c, c.I("shop_item_id"), Math.Max(1, c.I("num", 1))),
			["payment_item_multi"] = c => new JsonArray((c.P["item_list"] as JsonArray ?? new JsonArray()).Select(x => Buy(c, Int(x["shop_item_id"], 0), Math.Max(1, Int(x["num"], 1)))).ToArray()),
			["payment_list_gem"] = c => Arr(Defs("gem_packs"), g => new JsonObject
			{
				["obj_kind"] = Kind("gem"), ["obj_id"] = 0, ["id"] = g["id"].DeepClone(), ["product_id"] = g["product_id"].DeepClone(), ["name"] = g["name"].DeepClone(),
				["kind"] = 0, ["credit"] = g["credit"].DeepClone(), ["free_credit"] = 0, ["pay_credit"] = g["credit"].DeepClone(), ["info"] = "",
				["is_limit_over"] = false, ["limit"] = 0, ["from_date"] = Fmt(c.Now.Date.AddDays(-1)), ["to_date"] = Fmt(c.Now.Date.AddDays(365)),
				["price"] = g["price"].DeepClone(), ["sale_type"] = 0, ["credit_detail"] = new JsonObject { ["credit"] = g["credit"].DeepClone(), ["gift"] = 0 },
			}),
			["payment_shop_event"] = c => Arr(Defs("event_shops"), e => new JsonObject
			{
				["id"] = Int(e["id"], 0), ["type"] = Int(e["type"], 1), ["name"] = e["name"].ToString(),
				["from_date"] = Fmt(c.Now.Date.AddDays(Int(e["from_days"], -1))), ["to_date"] = Fmt(c.Now.Date.AddDays(Int(e["to_days"], 30))),
			}),
			["payment_google"] = c => throw new ApiError(50001, "payment is not available"),
			["payment_apple"] = c => throw new ApiError(50001, "payment is not available"),
			["payment_history"] = c => Arr(c.User.purchases, p => new JsonObject { ["type"] = p.type, ["obj_kind"] = p.obj_kind, ["obj_id"] = p.obj_id, ["obj_value"] = p.obj_value, ["date"] = p.date }),
			["payment_age_limit"] = c => c.User.age_type == 1 ? 5000 : c.User.age_type == 2 ? 10000 : c.User.age_type == 3 ? -1 : 0,	// 負は上限なし (GemSelectEndlessListItem)

			// ---- ガチャ
			["gasha_list"] = c => Arr(Gashas(c), g => GashaRow(c, g)),
			["gasha_do"] = GashaDo,

			// ---- ミッション
			// event_id 1 (NormalMissionList_Receive) か無しは通常のミッション、ほかはそのイベントのミッション (IP イベントの星の累計)
			["mission_info"] = c => Arr(Defs("missions").Where(m => Int(m["event_id"], 0) == (c.I("event_id") > 1 ? c.I("event_id") : 0) && (c.I("done") != 0 || MissionState(c.User, m) != 3)), m => MissionRow(c, m)),
			["mission_reward"] = MissionReward,
			["mission_status_count"] = c => new JsonObject
			{
				["new_count"] = Defs("missions").Count(m => MissionState(c.User, m) == 2 && !c.User.noticed.Contains(MId(m))),
				["clear_count"] = Defs("missions").Count(m => MissionState(c.User, m) == 2),
			},
			["mission_new_close"] = c => { foreach (int id in c.L("mission_id")) if (!c.User.noticed.Contains(id)) c.User.noticed.Add(id); return new JsonArray(); },
			["mission_notice_clear"] = c =>
			{
				var fresh = Defs("missions").Where(m => MissionState(c.User, m) == 2 && !c.User.noticed.Contains(MId(m))).ToList();
				fresh.ForEach(m => c.User.noticed.Add(MId(m)));
				return Arr(fresh, m => MissionBody(c, m));
			},

			// ---- イベント・ランキング
			["event_info"] = c => Arr(Defs("events"), e => EventRow(c, e)),
			["event_point"] = c => new JsonObject
			{
				["game_id"] = c.I("game_id"), ["total_point"] = Points(c.User, c.I("game_id")),
				["group_point"] = Program.Store.users.Values.Sum(u => Points(u, c.I("game_id"))), ["step"] = c.User.event_steps.TryGetValue(c.I("game_id"), out int step) ? step : 0,
				["event_point"] = Points(c.User, c.I("game_id")) - (c.User.counters.TryGetValue("event_spent:" + c.I("game_id"), out int spent) ? spent : 0),
			},
			["ranking_set_event"] = c => RankingList(c, c.I("game_id"), Math.Max(0, c.I("offset")), c.I("limit") > 0 ? c.I("limit") : 50),
			["myrank_list_event"] = c => new JsonArray(RankingList(c, c.I("game_id"), 0, 0)),
			["event_ranking_list"] = c => RankingPlaces(c, c.I("event_id"), 0, int.MaxValue),
			["event_ranking_list_near"] = c =>
			{
				int my = Ranked(c.I("event_id")).FindIndex(u => u == c.User) + 1;
				return RankingPlaces(c, c.I("event_id"), my - Math.Max(0, c.I("upper")), my + Math.Max(0, c.I("lower")));
			},
			["event_progress_update"] = c => { c.User.event_steps[c.I("game_id")] = c.I("step"); return true; },
			["event_stage_info"] = c =>
			{
				JsonArray bonus = Cfg["event_star_bonus"].AsArray();
				return new JsonObject
				{
					["category"] = c.I("category"), ["event_id"] = c.I("event_id"), ["world_id"] = c.I("world_id"), ["area_id"] = c.I("area_id"), ["stage_id"] = c.I("stage_id"),
					["base_point"] = Int(Def("events", c.I("event_id"))?["base_point"], 0),
					["star_1_bonus"] = bonus[1].DeepClone(), ["star_2_bonus"] = bonus[2].DeepClone(), ["star_3_bonus"] = bonus[3].DeepClone(),
				};
			},
			["event_score"] = c => new JsonObject { ["event_id"] = c.I("event_id"), ["high_score"] = c.User.event_high.TryGetValue(c.I("event_id"), out int h) ? h : 0, ["total_score"] = Points(c.User, c.I("event_id")) },
			["event_reward_info_list"] = c => RewardStatus(c, c.I("game_id"), "single", "group"),
			["event_score_reward_info_list"] = c => RewardStatus(c, c.I("game_id"), "high_score_single", "final_high_score_single", "total_score_single"),
			["puzzle_reward_weekly"] = c => { GiveRewards(c, 0); return RewardStatus(c, 0, "high_score_single", "high_score", "total_score_single", "total_score"); },
			["event_reward"] = c => GiveRewards(c, c.I("game_id")),
			// 無限パズルのカード一覧: sort_type 1 はランダム、ほか (2 スキルレベル、3 SP カード優先: SP はクライアントのマスターが決める) はスキルレベル順
			["puzzle_score_attack_character_list"] = c => Arr(c.I("sort_type") == 1 ? c.User.cards.OrderBy(x => Random.Shared.Next()) : c.User.cards.OrderByDescending(x => x.skill_level).ThenBy(x => x.card_id),
				x => new JsonObject { ["chara_id"] = x.card_id, ["skill_level"] = x.skill_level, ["skill_stock"] = x.skill_stock, ["skill_max_stock"] = x.skill_max_stock }),
			["event_next_reward_point"] = c => new JsonObject { ["single"] = NextReward(c, c.I("game_id"), "single", "point"), ["group"] = NextReward(c, c.I("game_id"), "group", "point") },
			["event_next_reward_score"] = c => new JsonObject
			{
				["high_score_single"] = NextReward(c, c.I("game_id"), "high_score_single", "score"), ["total_score_single"] = NextReward(c, c.I("game_id"), "total_score_single", "score"),
				["final_high_score_single"] = NextReward(c, c.I("game_id"), "final_high_score_single", "score"),
			},
			// ポイントイベントの報酬のうちマップパーツ (260) を集めた数
			["event_map_object_info"] = c =>
			{
				var parts = RewardDefs(c.I("event_id")).Where(r => Int(r["obj_kind"], 0) == Kind("parts")).ToList();
				return new JsonObject { ["count_current"] = parts.Count(r => c.User.map_objects.ContainsKey(Int(r["obj_id"], 0))), ["count_total"] = parts.Count };
			},
			["ranking_reward"] = RankingReward,
			["ranking_friend"] = c => { List<User> ranked = FriendRanked(c.User, Week(c.Now)); return Arr(ranked, u => RankRow(u, ranked.IndexOf(u) + 1, WeekScore(u, Week(c.Now)))); },
			["ranking_compensation_info"] = c => new JsonObject
			{
				["start_data"] = Fmt(Week(c.Now)), ["limit_data"] = Fmt(Week(c.Now).AddDays(7).AddSeconds(-1)), ["target_id"] = Int(Cat["friend_ranking"]["target_id"], 1),
				["reward"] = Arr(Cat["friend_ranking"]["rewards"].AsArray(), r => new JsonObject { ["rank"] = Int(r["rank"], 0), ["obj"] = Obj(Int(r["obj_kind"], 0), Int(r["obj_id"], 0), Int(r["obj_value"], 0)) }),
			},

			// ---- プレゼント
			// 受取期限 (to_date) を過ぎたものは一覧に出ず、受け取れない
			["present_list"] = c => Arr(c.User.presents.Where(p => p.status == 0 && !Expired(c, p)), p => PresentRow(c.User, p)),
			["present_received_list"] = c => Arr(c.User.presents.Where(p => p.status == 1), p => PresentRow(c.User, p)),
			["present_count"] = c => c.User.presents.Count(p => p.status == 0 && !Expired(c, p)),
			["present_received_count"] = c => c.User.presents.Count(p => p.status == 1),
			["present_receive"] = c => Arr(c.User.presents.Where(p => p.status == 0 && !Expired(c, p) && p.id == c.I("id")).ToList(), p => Receive(c, p)),
			["present_receive_all"] = c => Arr(c.User.presents.Where(p => p.status == 0 && !Expired(c, p)).ToList(), p => Receive(c, p)),

			// ---- カスタムマップ
			["map_location_list"] = c => Arr(c.User.map_locations.Where(l => l.Key.StartsWith(c.I("map_id", 1) + ":")), l => new JsonObject
			{
				["map_id"] = c.I("map_id", 1), ["location_id"] = int.Parse(l.Key.Split(':')[1]), ["obj_id"] = l.Value,
			}),
			["map_location_update"] = c =>
			{
				int obj = c.I("map_object_id");
				if (obj != 0 && !c.User.map_objects.ContainsKey(obj)) throw new ApiError(30040, "map object not owned");
				c.User.map_locations[c.I("map_id", 1) + ":" + c.I("location_id")] = obj;
				return true;
			},
			["map_object_list"] = c => Arr(c.User.map_objects, o => new JsonObject { ["obj_id"] = o.Key, ["obj_value"] = 1, ["map_object_type"] = 0, ["is_new"] = o.Value }),
			["map_new_update"] = c => { foreach (int id in c.L("map_object_id_list")) if (c.User.map_objects.ContainsKey(id)) c.User.map_objects[id] = false; return true; },

			// ---- 友達 (ID で探して申請し、相手が認めるとお互いのフレンド。SNS の友達・おすすめは持たないので空)
			["friend_list"] = c => Arr(Users(c.User.friends), u => FriendRow(c.User, u)),
			["friend_list_sns"] = c => new JsonArray(),
			["friend_recommend_list"] = c => new JsonArray(),
			["friend_request_receive_list"] = c => Arr(Users(c.User.requests_from), u => FriendRow(c.User, u)),
			["friend_request_send_list"] = c => Arr(Program.Store.users.Values.Where(u => u.requests_from.Contains(c.User.user_id)), u => FriendRow(c.User, u)),
			["friend_request_receive_count"] = c => c.User.requests_from.Count,
			["friend_search"] = c =>
			{
				var found = Program.Store.users.Values.Where(u => u != c.User && (u.crypted_user_id == c.S("name") || u.user_id == c.S("name"))).ToList();
				return new JsonObject { ["count"] = found.Count, ["friends"] = Arr(found.Skip(Math.Max(0, c.I("offset"))).Take(c.I("limit", 1)), u => FriendRow(c.User, u)) };
			},
			["friend_request"] = c =>
			{
				User to = Target(c);
				if (!CanRequest(c.User, to)) throw new ApiError(30070, "a friend request cannot be sent to " + to.user_id);
				to.requests_from.Add(c.User.user_id);
				return true;
			},
			["friend_request_auth"] = c =>
			{
				User from = Target(c);
				if (!c.User.requests_from.Remove(from.user_id)) throw new ApiError(30071, "no friend request from " + from.user_id);
				if (c.I("auth_flag") != 0) { c.User.friends.Add(from.user_id); from.friends.Add(c.User.user_id); }
				return true;
			},
			["friend_request_delete"] = c => { User to = Target(c); to.requests_from.Remove(c.User.user_id); c.User.requests_from.Remove(to.user_id); return true; },
			["friend_delete"] = c => { User to = Target(c); c.User.friends.Remove(to.user_id); to.friends.Remove(c.User.user_id); return true; },
			// 助っ人: フレンドを先に、ほかのユーザーも (friend_status: 1 フレンド、3 相手から申請あり、4 申請中、0 未定)。10 人まで
			["puzzle_support_list"] = c => Arr(Users(c.User.friends).Concat(Program.Store.users.Values.Where(u => u != c.User && !c.User.friends.Contains(u.user_id)).OrderBy(u => int.Parse(u.user_id))).Take(10), u => new JsonObject
			{
				["user_id"] = int.Parse(u.user_id), ["crypted_user_id"] = u.crypted_user_id, ["name"] = u.user_name, ["friend_kind_status"] = new JsonArray(),
				["friend_status"] = c.User.friends.Contains(u.user_id) ? 1 : c.User.requests_from.Contains(u.user_id) ? 3 : u.requests_from.Contains(c.User.user_id) ? 4 : 0,
				["chara"] = new JsonObject { ["card_id"] = u.main_card_id, ["card_grow_exp"] = u.cards.Find(x => x.card_id == u.main_card_id)?.card_grow_exp ?? 0 },
				["pinbatch_id"] = 0, ["pinbatch_group_id"] = 0, ["pinbatch_level"] = 0,
			}),
			["pinbatch_list"] = c => Arr(c.User.pinbatches, p => new JsonObject { ["id"] = p.Key, ["level"] = p.Value, ["is_new"] = false, ["rank"] = 0 }),
			// お知らせ (category_id 30 はマップ下のバナー)
			["user_news"] = c => Arr(Defs("news"), n => new JsonObject { ["id"] = Int(n["id"], 0), ["title"] = n["title"].ToString(), ["message"] = n["article"].ToString() }),
			["user_news_popup"] = c => Arr(Defs("news"), n =>
			{
				var o = (JsonObject)n.DeepClone();
				o["is_read"] = false; o["from_date"] = Fmt(c.Now.Date.AddDays(Int(n["from_days"], -1))); o["to_date"] = Fmt(c.Now.Date.AddDays(Int(n["to_days"], 30)));
				return o;
			}),
		};

		// ================================================================ 起動

		static JsonNode UserInit(Ctx c)
		{
			var store = Program.Store;
			int chara = c.I("chara_id") > 0 ? c.I("chara_id") : Int(Cat["cards"][0], 1);
			var u = new User
			{
				user_id = (store.next_user_id++).ToString(),
				crypted_user_id = Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant(),
				chara_id = chara, life = CfgI("life_max"), free_gem = CfgI("initial_free_gem"), pecos = CfgI("initial_pecos"),
				main_card_id = chara, insert_date = Fmt(c.Now), last_life_recover_date = Fmt(c.Now),
			};
			u.user_name = "Player" + u.user_id;
			u.cards.Add(new Card { card_id = chara, insert_date = Fmt(c.Now), new_flag = false });
			// the party's four slots (the client reads four), the empty ones 0
			u.party.AddRange(new[] { chara, 0, 0, 0 });
			foreach (var kv in Cfg["initial_items"].AsObject()) u.items[int.Parse(kv.Key)] = Int(kv.Value, 0);
			// お庭の初期配置 ("map:location" -> 部品): 置いた部品は所持品でもある
			foreach (var kv in Cfg["initial_map_locations"].AsObject()) u.map_objects[u.map_locations[kv.Key] = Int(kv.Value, 0)] = false;
			store.users[u.user_id] = u;
			c.User = u;
			return new JsonObject { ["user_id"] = u.user_id, ["crypted_user_id"] = u.crypted_user_id };
		}

		static JsonNode TransferDo(Ctx c)
		{
			string code = Sns(c) + c.S("person_id");
			User u = Program.Store.users.Values.FirstOrDefault(x => x.transfer_code.Contains(code));
			if (u == null) throw new ApiError(30030, "no user is linked to that account");
			c.User = u;
			return new JsonObject { ["user_id"] = u.user_id, ["crypted_user_id"] = u.crypted_user_id };
		}

		/// <summary>連携コードの頭 (type は AppDefine.SNSType: 1 Facebook, 2 Twitter, 3 BNID。UserInfo.Linked* がこの名前で探す)</summary>
		static string Sns(Ctx c)
		{
			string[] names = { "facebook", "twitter", "bnid" };
			if (c.I("type") < 1 || c.I("type") > names.Length) throw new ApiError(30031, "unknown sns type " + c.I("type"));
			return names[c.I("type") - 1] + ":";
		}

		/// <summary>日付が変わって最初の起動: ログイン数を数える</summary>
		static void DailyLogin(Ctx c)
		{
			string today = c.Now.ToString("yyyy-MM-dd");
			if (c.User.login_day == today) return;
			c.User.login_day = today;
			Count(c.User, "login", 1);
		}

		/// <summary>その日のログインボーナス: 1日1回だけ持ち物に渡して LoginBonusInfo の形で返す。同じ日の2回目からは空</summary>
		static JsonNode LoginBonus(Ctx c)
		{
			DailyLogin(c);
			string key = "login_bonus:" + c.User.login_day;
			if (c.User.counters.ContainsKey(key)) return new JsonArray();
			c.User.counters[key] = 1;
			Grant(c, Kind("pecos"), 0, CfgI("login_bonus_pecos"));
			return new JsonArray(new JsonObject
			{
				["bonus_id"] = 1, ["bonus_gift_id"] = 1, ["bonus_type"] = 0, ["from_date"] = Fmt(c.Now.Date), ["to_date"] = Fmt(c.Now.Date.AddDays(1).AddSeconds(-1)),
				["bonus_list"] = new JsonArray(Obj(Kind("pecos"), 0, CfgI("login_bonus_pecos"))),
			});
		}

		public static void RecoverLife(Ctx c)
		{
			User u = c.User;
			int max = CfgI("life_max"), sec = Math.Max(1, CfgI("life_recover_seconds"));
			DateTime last = Parse(u.last_life_recover_date);
			if (u.life >= max) return;
			int n = (int)Math.Min(max, Math.Max(0, (c.Now - last).TotalSeconds / sec));
			if (n <= 0) return;
			u.life = Math.Min(max, u.life + n);
			u.last_life_recover_date = Fmt(u.life >= max ? c.Now : last.AddSeconds((double)n * sec));
		}

		static JsonObject UserInfo(User u)
		{
			return new JsonObject
			{
				["user_id"] = u.user_id, ["user_name"] = u.user_name, ["free_gem"] = u.free_gem, ["paid_gem"] = u.paid_gem, ["pecos"] = u.pecos,
				["main_card_id"] = u.main_card_id, ["sub_card_id"] = u.sub_card_id, ["life"] = u.life,
				["last_life_recover_date"] = u.last_life_recover_date, ["infinity_life_end_Date"] = u.infinity_life_end_date,
				["tutorial_step"] = u.tutorial_step, ["crypted_user_id"] = u.crypted_user_id, ["age_type"] = u.age_type,
				["transfer_code"] = Arr(u.transfer_code, t => t),
			};
		}

		static JsonObject Profile(User u)
		{
			return new JsonObject
			{
				["friend_count"] = u.friends.Count, ["card_collection"] = u.cards.Count, ["stage_clear"] = u.stages.Values.Count(s => s.cleared),
				["play_count"] = u.stages.Values.Sum(s => s.play_count), ["achivement_count"] = u.missions.Count, ["max_achivement"] = Defs("missions").Count(),
				["name_type"] = 0, ["name"] = u.user_name, ["fb_name"] = "", ["fb_image"] = "", ["tt_name"] = "", ["tt_image"] = "",
				["card_id"] = u.main_card_id, ["pinbatch_id"] = u.pinbatch_id, ["pinbatch_master_id"] = u.pinbatch_id, ["pinbatch_level"] = u.pinbatch_level, ["crypted_user_id"] = u.crypted_user_id,
			};
		}

		/// <summary>プロフィールのピンバッジ: 持っているもの (そのレベルまで) だけ付けられる。ここのピンバッジは 1 つの ID (マスターの id と pinbatch_id が同じ)</summary>
		static void SetPinbatch(Ctx c)
		{
			int id = c.I("pinbatch_id"), level = Math.Max(1, c.I("pinbatch_level"));
			if (!c.User.pinbatches.TryGetValue(id, out int have) || have < level) throw new ApiError(30090, "pinbatch " + id + " (level " + level + ") is not owned");
			c.User.pinbatch_id = id;
			c.User.pinbatch_level = level;
		}

		static JsonNode BirthdayUpdate(Ctx c)
		{
			var born = new DateTime(Math.Max(1, c.I("year")), Math.Clamp(c.I("month"), 1, 12), Math.Clamp(c.I("day"), 1, 28));
			int age = c.Now.Year - born.Year - (c.Now.DayOfYear < born.DayOfYear ? 1 : 0);
			c.User.birthday = born.ToString("yyyy-MM-dd");
			c.User.age_type = age < 16 ? 1 : age < 20 ? 2 : 3;
			return true;
		}

		// ================================================================ 所持物

		static int Owned(Ctx c, int cardId)
		{
			if (!c.User.cards.Any(x => x.card_id == cardId)) throw new ApiError(30050, "card " + cardId + " is not owned");
			return cardId;
		}

		static JsonObject CardRow(Card x)
		{
			return new JsonObject
			{
				["card_id"] = x.card_id, ["card_grow_exp"] = x.card_grow_exp, ["skill_level"] = x.skill_level, ["stock"] = x.stock,
				["skill_stock"] = x.skill_stock, ["skill_max_stock"] = x.skill_max_stock, ["new_flag"] = x.new_flag, ["insert_date"] = x.insert_date,
			};
		}

		static int ItemType(int id)
		{
			JsonObject d = Def("items", id);
			return d != null ? Int(d["type"], 0) : id / 10000;
		}

		static JsonNode ItemList(Ctx c)
		{
			// type: 10000 のような値は ID の帯 (10000-19999)、小さい値は item_type。返す item_type はクライアントの ItemType (種類 × 10000)
			int type = c.I("type");
			return Arr(c.User.items.Where(i => type <= 0 || (type >= 100 ? i.Key / type == 1 : ItemType(i.Key) == type)).OrderBy(i => i.Key),
				i => new JsonObject { ["item_type"] = ItemType(i.Key) * 10000, ["obj_id"] = i.Key, ["obj_value"] = i.Value });
		}

		/// <summary>報酬を渡す。カードは成長結果 (GashaDo の形) を返す</summary>
		static JsonObject Grant(Ctx c, int kind, int id, int value)
		{
			User u = c.User;
			if (kind == Kind("pecos")) u.pecos += value;
			else if (kind == Kind("gem")) u.free_gem += value;
			else if (kind == Kind("heart")) u.life += value;
			else if (kind == Kind("item")) u.items[id] = (u.items.TryGetValue(id, out int n) ? n : 0) + value;
			else if (kind == Kind("parts")) u.map_objects[id] = true;
			else if (kind == Kind("pinbatch")) u.pinbatches[id] = (u.pinbatches.TryGetValue(id, out int level) ? level : 0) + value;
			else if (kind == Kind("card"))
			{
				JsonObject r = null;
				for (int i = 0; i < Math.Max(1, value); i++) r = AddCard(c, id);
				return r;
			}
			else Count(u, "obj:" + kind + ":" + id, value);
			return null;
		}

		/// <summary>払う。足りなければ断る</summary>
		static void Pay(User u, int kind, int id, int value)
		{
			if (value <= 0) return;
			if (kind == Kind("gem"))
			{
				if (u.free_gem + u.paid_gem < value) throw new ApiError(30001, "not enough gems");
				int free = Math.Min(u.free_gem, value);
				u.free_gem -= free; u.paid_gem -= value - free;
			}
			else if (kind == Kind("pecos"))
			{
				if (u.pecos < value) throw new ApiError(30002, "not enough pecos");
				u.pecos -= value;
			}
			else if (kind == Kind("item"))
			{
				int have = u.items.TryGetValue(id, out int n) ? n : 0;
				if (have < value) throw new ApiError(30003, "not enough items (" + id + ")");
				u.items[id] = have - value;	// 0 も残す: クライアントは届いた item_type の分だけ置き換える
			}
			else if (kind == Kind("heart"))
			{
				if (u.life < value) throw new ApiError(30004, "not enough life");
				u.life -= value;
			}
			else if (kind == Kind("stock") || kind == Kind("card"))
			{
				// a card's stock, or the card itself (its last copy, gone from the party too): the card trade
				Card card = u.cards.Find(x => x.card_id == id);
				if (card == null || (kind == Kind("card") ? 1 : card.stock) < value) throw new ApiError(30007, "not enough cards (" + id + ")");
				if (kind == Kind("stock")) card.stock -= value;
				else { u.cards.Remove(card); u.party = u.party.Select(x => x == id ? 0 : x).ToList(); }
			}
			else throw new ApiError(30005, "cannot pay with kind " + kind);
		}

		static void Count(User u, string key, int n) { u.counters[key] = (u.counters.TryGetValue(key, out int v) ? v : 0) + n; }

		/// <summary>カード獲得: 新規なら追加、重複ならスキル経験値で成長、最大ならストック</summary>
		static JsonObject AddCard(Ctx c, int id)
		{
			List<int> table = Cfg["skill_exp_table"].AsArray().Select(x => Int(x, 0)).ToList();
			int maxExp = table.Last();
			Card card = c.User.cards.Find(x => x.card_id == id);
			int exist = card == null ? 0 : 1, grow = 0, lvup = 0, stockUp = 0;
			if (card == null)
			{
				card = new Card { card_id = id, insert_date = Fmt(c.Now) };
				c.User.cards.Add(card);
			}
			else if (card.card_grow_exp >= maxExp)
			{
				card.stock++; stockUp = 1;
			}
			else
			{
				int before = card.skill_level;
				grow = Math.Min(CfgI("card_grow_exp"), maxExp - card.card_grow_exp);
				card.card_grow_exp += grow;
				card.skill_level = table.Count(t => t <= card.card_grow_exp);
				card.skill_stock = card.skill_max_stock = card.skill_level;
				lvup = card.skill_level > before ? 1 : 0;
			}
			return new JsonObject
			{
				["chara_id"] = id, ["exist"] = exist, ["obj_id"] = id, ["obj_kind"] = Kind("card"), ["obj_value"] = 1,
				["grow_skill_exp"] = grow, ["skill_exp"] = card.card_grow_exp, ["skill_lv"] = card.skill_level, ["skill_lvup"] = lvup,
				["skill_lvmax"] = card.card_grow_exp >= maxExp ? 1 : 0, ["stock"] = card.stock, ["stock_up"] = stockUp,
				["skill_stock"] = card.skill_stock, ["skill_max_stock"] = card.skill_max_stock,
			};
		}

		// ================================================================ パズル

		const int NORMAL_CATEGORY = 2, DROP_CATEGORY = 3, VILLAINS_CATEGORY = 5, POINT_CATEGORY = 6;	// AppDefine.EventType.Normal, Drop, Villains, Point

		static string Key(int cat, int ev, int w, int a, int s) { return cat + ":" + ev + ":" + w + ":" + a + ":" + s; }

		static StageRec Stage(Ctx c, bool create)
		{
			string key = Key(c.I("category"), c.I("event_id"), c.I("world_id"), c.I("area_id"), c.I("stage_id"));
			StageRec s;
			if (!c.User.stages.TryGetValue(key, out s) && create)
			{
				s = new StageRec
				{
					category = c.I("category"), event_id = c.I("event_id"), world_id = c.I("world_id"), area_id = c.I("area_id"), stage_id = c.I("stage_id"),
					insert_date = Fmt(c.Now), update_date = Fmt(c.Now),
				};
				c.User.stages[key] = s;
			}
			return s;
		}

		static JsonObject StageRow(User u, StageRec s)
		{
			return new JsonObject
			{
				["user_id"] = int.Parse(u.user_id), ["category"] = s.category, ["event_id"] = s.event_id, ["world_id"] = s.world_id, ["area_id"] = s.area_id, ["stage_id"] = s.stage_id,
				["progress_value"] = 0, ["status"] = s.status, ["reward_status"] = s.reward_status, ["object_status"] = s.object_status,
				["play_count"] = s.play_count, ["star_1"] = s.star_1, ["star_2"] = s.star_2, ["star_3"] = s.star_3, ["high_score"] = s.high_score,
				["insert_date"] = s.insert_date, ["update_date"] = s.update_date,
			};
		}

		/// <summary>行のカテゴリとイベント (ポイントのイベントの行は、ノーマルの行にそのイベントのを付けたもの)</summary>
		static JsonObject Labeled(JsonObject row, int category, int ev) { row["category"] = category; row["event_id"] = ev; return row; }

		static JsonNode PuzzleStart(Ctx c)
		{
			User u = c.User;
			bool infinite = Parse(u.infinity_life_end_date) > c.Now;
			if (!infinite)
			{
				int cost = CfgI("life_cost");
				if (u.life < cost) throw new ApiError(30004, "not enough life");
				if (u.life >= CfgI("life_max")) u.last_life_recover_date = Fmt(c.Now);	// 満タンから減ったら回復の時計が動く
				u.life -= cost;
			}
			StageRec s = Stage(c, true);
			s.play_count++;
			u.playing = Key(s.category, s.event_id, s.world_id, s.area_id, s.stage_id);
			u.counters["continue"] = 0;
			// カードごとのスキルピースの数 (chara1〜chara5: PuzzleStartResponseParam)。ヴィランズはパーティ 4 枚と 5 枠目のフレンドの助っ人、ほかはメインカード
			var res = new JsonObject { ["hash"] = c.I("hash") };
			List<int> party = s.category == VILLAINS_CATEGORY ? u.party.Take(4).ToList() : new List<int> { u.main_card_id };
			for (int i = 0; i < party.Count; i++) res["chara" + (i + 1)] = SkillSlot(u.cards.Find(x => x.card_id == party[i]));
			if (Program.Store.users.TryGetValue(c.I("support_user_id").ToString(), out User helper)) res["chara5"] = SkillSlot(helper.cards.Find(x => x.card_id == c.I("support_chara_id")));
			return res;
		}

		static JsonObject SkillSlot(Card x)
		{
			return x == null ? null : new JsonObject { ["id"] = x.card_id, ["skill_level"] = x.skill_level, ["skill_stock"] = x.skill_stock, ["skill_max_stock"] = x.skill_max_stock };
		}

		static JsonNode PuzzleContinue(Ctx c)
		{
			if (c.User.playing == null) throw new ApiError(30020, "no puzzle is being played");
			Pay(c.User, Kind("gem"), 0, CfgI("continue_gem"));
			Count(c.User, "continue", 1);
			return new JsonObject
			{
				["user_obj"] = new JsonArray(Obj(Kind("gem"), 0, c.User.free_gem + c.User.paid_gem)),
				["continue_count"] = c.User.counters["continue"], ["recovery_turn_value"] = CfgI("continue_turns"), ["recovery_bomb_value"] = 0,
			};
		}

		static JsonNode PuzzleFinish(Ctx c)
		{
			User u = c.User;
			StageRec s = Stage(c, true);
			if (u.playing != Key(s.category, s.event_id, s.world_id, s.area_id, s.stage_id)) throw new ApiError(30020, "this puzzle was not started");
			u.playing = null;
			int score = Math.Max(0, c.I("score"));
			int stars = (c.I("star_1") > 0 ? 1 : 0) + (c.I("star_2") > 0 ? 1 : 0) + (c.I("star_3") > 0 ? 1 : 0);
			// ドロップのステージはノーマルの同じステージ (StageList.GetDropEventPlayStageId)、ポイントのステージは開催中に遊ぶノーマルのステージ:
			// そのクリアはノーマルのステージのクリアでもある
			StageRec normal = null;
			if (stars > 0 && (s.category == DROP_CATEGORY || s.category == POINT_CATEGORY)) { c.P["category"] = NORMAL_CATEGORY; c.P["event_id"] = 0; normal = Stage(c, true); }
			bool cleared = stars > 0, first = cleared && !(normal ?? s).cleared;
			int oldHigh = s.high_score;
			foreach (StageRec r in normal == null ? new[] { s } : new[] { s, normal })
			{
				r.high_score = Math.Max(r.high_score, score);
				r.star_1 = Math.Max(r.star_1, c.I("star_1")); r.star_2 = Math.Max(r.star_2, c.I("star_2")); r.star_3 = Math.Max(r.star_3, c.I("star_3"));
				if (cleared || !r.cleared) r.status = c.I("play_result");
				r.cleared |= cleared;
				r.update_date = Fmt(c.Now);
			}

			JsonNode next = null;
			if (cleared)
			{
				u.pecos += first ? CfgI("first_clear_pecos") : CfgI("clear_pecos");
				Count(u, "stage_clear", 1);
				Count(u, "week:" + Week(c.Now).ToString("yyyyMMdd"), score);	// フレンドランキングの週のスコア
			}
			if (first)
			{
				c.P["stage_id"] = s.stage_id + 1;
				next = StageRow(c.User, Stage(c, true));
			}

			// イベントステージならポイント
			var res = new JsonObject();
			JsonObject ev = s.event_id > 0 ? Def("events", s.event_id) : null;
			int beforeRank = ev != null ? Place(u, s.event_id) : 0;
			if (ev != null && cleared)
			{
				JsonArray bonus = Cfg["event_star_bonus"].AsArray();
				// 無限 (type 5) はスコアがそのまま累計スコアに、ドロップ (type 1) は残り手数 (turn_surplus_count) がそのまま獲得ドロップになる
				int point = Int(ev["type"], 0) == 5 ? score : Int(ev["type"], 0) == 1 ? c.I("turn_surplus_count") : (int)Math.Round(Int(ev["base_point"], 100) * bonus[Math.Min(stars, bonus.Count - 1)].GetValue<double>());
				int beforeHigh = u.event_high.TryGetValue(s.event_id, out int h) ? h : 0;
				u.event_points[s.event_id] = Points(u, s.event_id) + point;
				u.event_high[s.event_id] = Math.Max(beforeHigh, score);
				res["point"] = point;
				res["total_point"] = point;	// このクリアのポイント (特殊ポイントはなし): クリア画面の合計で、ボードはこれを引いた値から数え上げる
				res["event_before_high_score"] = beforeHigh;
				res["event_after_high_score"] = u.event_high[s.event_id];
				res["event_high_score_renew"] = score > beforeHigh;
			}
			if (cleared && s.category == IP_CATEGORY) IpStarMissions(c, s.event_id);
			// ヴィランズ: クリアしたヴィランズのステージは出現を消し (PuzzleManager が VillainsEncounter.DeleteData する)、負けたら出現は残る (VillainsEncounter.Lose)。
			// ほかのステージをクリアすると、ヴィランズのイベント中で出現が残っていなければヴィランが現れる
			JsonObject villains = Defs("events").FirstOrDefault(e => Int(e["type"], 0) == 3 && EventActive(c, e));
			if (s.category == VILLAINS_CATEGORY) { if (cleared) u.encounter = null; }
			else if (cleared && villains != null && (u.encounter == null || Parse(u.encounter.limit_date) <= c.Now))
			{
				u.encounter = new Encounter { id = Int(villains["villains_id"], 1), level = Int(villains["villains_level"], 1), limit_date = Fmt(c.Now.AddMinutes(Int(villains["encounter_minutes"], 60))) };
				res["encounter_villains"] = new JsonObject { ["id"] = u.encounter.id, ["level"] = u.encounter.level, ["limit_date"] = u.encounter.limit_date };
			}
			res["score"] = score;
			res["high_score"] = s.high_score;
			res["high_score_renew"] = score > oldHigh ? 1 : 0;
			res["stage_update"] = s.category == POINT_CATEGORY && u.stages.TryGetValue(Key(NORMAL_CATEGORY, 0, s.world_id, s.area_id, s.stage_id), out StageRec shown) ? Labeled(StageRow(u, shown), s.category, s.event_id) : StageRow(u, s);
			if (next != null) res["next_stage"] = next;
			if (ev == null)
			{
				res["before_rank"] = new JsonObject(); res["after_rank"] = new JsonObject(); res["is_rank_up"] = new JsonObject(); res["ranking_info"] = new JsonObject();
			}
			else
			{
				// イベントの順位 (今のスケジュールの): 前と後、上がったか、後の順位の前後の人
				int afterRank = Place(u, s.event_id);
				string schedule = Int(ev["current_schedule_id"], 1).ToString();
				res["before_rank"] = new JsonObject { [schedule] = beforeRank };
				res["after_rank"] = new JsonObject { [schedule] = afterRank };
				res["is_rank_up"] = new JsonObject { [schedule] = afterRank < beforeRank };
				res["ranking_info"] = RankingPlaces(c, s.event_id, afterRank - 1, afterRank + 1);
			}
			return res;
		}

		static JsonNode StageReward(Ctx c)
		{
			// ドロップ・ポイントのステージの報酬は、その初クリアを決めるノーマルのステージの記録で読み書きする (PuzzleFinish)
			if (c.I("category") == DROP_CATEGORY || c.I("category") == POINT_CATEGORY) { c.P["category"] = NORMAL_CATEGORY; c.P["event_id"] = 0; }
			StageRec s = Stage(c, false);
			if (s == null || !s.cleared) throw new ApiError(30021, "stage is not cleared");
			if (s.reward_status > 0) return new JsonArray();
			s.reward_status = 1;
			return new JsonArray(ClearRewards(s).Select(o => (JsonNode)PresentRow(c.User, AddPresent(c, Int(o["obj_kind"], 0), Int(o["obj_id"], 0), Int(o["obj_value"], 0), "Stage reward"))).ToArray());
		}

		// ステージのクリア報酬: ゲームのマスタで、そのステージのミッションの行 (StageMissionMasterData) が指す物 (StageMissionObjectMasterData) の type 1 のもの。
		// ドロップ・ポイント・IP のステージはノーマルの同じステージの行 (StageMasterData.ConvertDictionaryKey, EventInfoManager.GetIPEventStageRewardLists)
		static readonly Lazy<JsonArray[]> s_Missions = new Lazy<JsonArray[]>(() => new[] { "StageMissionMasterData", "StageMissionObjectMasterData" }
			.Select(n => JsonNode.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "MasterData", n + ".json"))).AsArray()).ToArray());
		static List<JsonObject> ClearRewards(StageRec s)
		{
			bool normal = new[] { NORMAL_CATEGORY, DROP_CATEGORY, POINT_CATEGORY, IP_CATEGORY }.Contains(s.category);
			var rewards = s_Missions.Value[0].Where(m => Int(m["category"], 0) == (normal ? NORMAL_CATEGORY : s.category) && Int(m["event_id"], 0) == (normal ? 0 : s.event_id) && Int(m["stage_id"], 0) == s.stage_id)
				.Select(m => Int(m["reward_id"], 0)).ToList();
			return s_Missions.Value[1].Select(o => o.AsObject()).Where(o => rewards.Contains(Int(o["id"], 0)) && Int(o["type"], 0) == 1).ToList();
		}

		// ================================================================ ショップ

		static JsonNode ShopList(Ctx c)
		{
			int shop = c.I("shop_id", 1);	// 0 はすべてのショップ (ShopMainWindow などが送る)
			List<int> kinds = c.L("object_kind_list");
			return Arr(Defs("shop_items").Where(d => (shop <= 0 || Int(d["shop_id"], 1) == shop) && (kinds.Count == 0 || kinds.Contains(Int(d["obj_kind"], 0)))), d =>
			{
				var o = new JsonObject
				{
					["check_type"] = 0, ["check_1"] = 0, ["info"] = "", ["from_date"] = Fmt(c.Now.Date.AddDays(-1)), ["to_date"] = Fmt(c.Now.Date.AddDays(365)),
					["pickup_flag"] = 0, ["sale_type"] = 0, ["sale_text"] = "",
					// the purchases left of its limit (the shops show it as the count left)
					["limit_current"] = Int(d["limit"], 0) - (c.User.shop_bought.TryGetValue(Int(d["id"], 0), out int n) ? n : 0),
				};
				foreach (var kv in d) o[kv.Key] = kv.Value.DeepClone();
				return o;
			});
		}

		static JsonNode Buy(Ctx c, int id, int num)
		{
			JsonObject d = Def("shop_items", id);
			if (d == null) throw new ApiError(30010, "unknown shop item " + id);
			int bought = c.User.shop_bought.TryGetValue(id, out int n) ? n : 0;
			int limit = Int(d["limit"], 0);
			if (limit > 0 && bought + num > limit) throw new ApiError(30011, "purchase limit reached");
			int shop = Int(d["shop_id"], 1), cost = Int(d["purchase_value"], 0) * num;
			if (shop > 100)
			{
				// イベントの交換ショップ (shop_id = イベント ID) はそのイベントのポイントで払う
				int spent = c.User.counters.TryGetValue("event_spent:" + shop, out int v) ? v : 0;
				if (Points(c.User, shop) - spent < cost) throw new ApiError(30006, "not enough event points");
				c.User.counters["event_spent:" + shop] = spent + cost;
			}
			else Pay(c.User, Int(d["purchase_kind"], 0), Int(d["purchase_id"], 0), cost);
			// メダルで交換したカードはプレゼントボックスへ (CardPurchaseWindow)
			if (Int(d["obj_kind"], 0) == Kind("card")) AddPresent(c, Kind("card"), Int(d["obj_id"], 0), Int(d["obj_value"], 0) * num, d["name"].ToString());
			else Grant(c, Int(d["obj_kind"], 0), Int(d["obj_id"], 0), Int(d["obj_value"], 0) * num);
			c.User.shop_bought[id] = bought + num;
			c.User.purchases.Add(new Purchase { type = Int(d["purchase_kind"], 0), obj_kind = Int(d["obj_kind"], 0), obj_id = Int(d["obj_id"], 0), obj_value = Int(d["obj_value"], 0) * num, date = Fmt(c.Now) });
			Count(c.User, "buy", num);
			return new JsonObject { ["shop_item_id"] = id, ["num"] = num, ["result"] = true };
		}

		// ================================================================ ガチャ

		/// <summary>チュートリアル中はチュートリアル用だけ、終われば通常のものだけ</summary>
		static IEnumerable<JsonObject> Gashas(Ctx c)
		{
			bool tutorial = c.User.tutorial_step < 2;
			return Defs("gashas").Where(g => Int(g["kind"], 1) == c.I("kind", 1) && (g["tutorial"] != null && g["tutorial"].GetValue<bool>()) == tutorial);
		}

		static JsonObject GashaRow(Ctx c, JsonObject g)
		{
			int id = Int(g["id"], 0);
			return new JsonObject
			{
				["id"] = id, ["group_id"] = Int(g["group_id"], id), ["event_id"] = 0, ["pickup"] = 0, ["enabled"] = true, ["type"] = Int(g["type"], 1),
				["payment_id"] = Int(g["payment_id"], 1002), ["payment_num"] = Int(g["payment_num"], 0), ["sub_payment_id"] = 0, ["sub_payment_num"] = 0,
				["num"] = Int(g["num"], 1), ["limit"] = 0, ["rate_group_id"] = id, ["name"] = g["name"]?.ToString() ?? "", ["description"] = "",
				["from_date"] = Fmt(c.Now.Date.AddDays(-1)), ["to_date"] = Fmt(c.Now.Date.AddDays(365)), ["reset_type"] = 0, ["step"] = 0, ["max_step"] = 0,
				["flag_first"] = c.User.gasha_count.ContainsKey(id) ? 0 : 1, ["appeal_id"] = 0, ["frame_color"] = 0,
			};
		}

		static JsonNode GashaDo(Ctx c)
		{
			int id = c.I("gasha_id"), times = Math.Max(1, c.I("num", 1));
			JsonObject g = Gashas(c).FirstOrDefault(x => Int(x["id"], 0) == id);
			if (g == null) throw new ApiError(30012, "gasha " + id + " is not open");
			bool tutorial = g["tutorial"] != null && g["tutorial"].GetValue<bool>();
			if (tutorial && c.User.gasha_count.ContainsKey(id)) throw new ApiError(30013, "the tutorial gasha was already drawn");
			// 1001 = ペコス, 1002 = 宝石 (GachaConfirmWindow)。ticket=1 ならチケットで払う
			if (c.I("ticket") > 0) Pay(c.User, Kind("item"), Int(Cfg["ticket_item"], 30001), times);
			else Pay(c.User, Int(g["payment_id"], 1002) == 1001 ? Kind("pecos") : Kind("gem"), 0, Int(g["payment_num"], 0) * times);

			var pool = g["pool"].AsObject().Select(kv => (id: int.Parse(kv.Key), w: Int(kv.Value, 0))).Where(p => p.w > 0).ToList();
			int total = pool.Sum(p => p.w);
			var result = new JsonArray();
			for (int i = 0, n = times * Int(g["num"], 1); i < n; i++)
			{
				int r = Random.Shared.Next(total), pick = pool[0].id;
				foreach (var p in pool) { if (r < p.w) { pick = p.id; break; } r -= p.w; }
				result.Add(AddCard(c, pick));
			}
			c.User.gasha_count[id] = (c.User.gasha_count.TryGetValue(id, out int k) ? k : 0) + times;
			Count(c.User, "gasha", times);
			return new JsonObject { ["gasha_id"] = id, ["result"] = result };
		}

		// ================================================================ ミッション

		static int MId(JsonObject m) { return Int(m["id"], 0); }

		/// <summary>0 未達成 / 2 達成 (受取可) / 3 受取済み (MissionEndlessList の区分)</summary>
		static int MissionState(User u, JsonObject m)
		{
			if (u.missions.ContainsKey(MId(m))) return 3;
			int have = u.counters.TryGetValue(m["counter"].ToString(), out int v) ? v : 0;
			return have >= Int(m["target"], 1) ? 2 : 0;
		}

		static JsonObject MissionBody(Ctx c, JsonObject m)
		{
			return new JsonObject
			{
				["id"] = MId(m), ["game_id"] = Int(m["event_id"], 0), ["category"] = Int(m["category"], 1), ["text"] = m["text"].ToString(), ["control_id"] = 0,
				["check_1"] = Int(m["check_1"], 0), ["check_2"] = 0, ["check_3"] = Int(m["target"], 1), ["check_4"] = Int(m["check_4"], 0), ["target_id"] = 0,
				["from_date"] = Fmt(c.Now.Date.AddDays(-1)), ["to_date"] = Fmt(c.Now.Date.AddDays(365)),
				["obj_kind"] = Int(m["obj_kind"], 0), ["obj_id"] = Int(m["obj_id"], 0), ["obj_value"] = Int(m["obj_value"], 0), ["clear_id"] = MId(m),
				["term_display_flag"] = false,
			};
		}

		static JsonObject MissionRow(Ctx c, JsonObject m)
		{
			JsonObject o = MissionBody(c, m);
			int state = MissionState(c.User, m);
			o["state"] = state;
			o["key1"] = Math.Min(c.User.counters.TryGetValue(m["counter"].ToString(), out int v) ? v : 0, Int(m["target"], 1));
			o["reward_date"] = state == 3 ? Fmt(c.Now) : "";
			o["new_flag"] = state == 2 && !c.User.noticed.Contains(MId(m));
			o["terget_scene_id"] = 0;
			return o;
		}

		static JsonNode MissionReward(Ctx c)
		{
			var ready = c.L("mission_id").Select(id => Def("missions", id)).Where(m => m != null && MissionState(c.User, m) == 2).ToList();
			if (ready.Count == 0) throw new ApiError(30060, "no mission reward to receive");
			var list = new JsonArray();
			foreach (JsonObject m in ready)
			{
				c.User.missions[MId(m)] = 3;
				Grant(c, Int(m["obj_kind"], 0), Int(m["obj_id"], 0), Int(m["obj_value"], 0));
				var p = new Present
				{
					id = 0, status = 1, obj_kind = Int(m["obj_kind"], 0), obj_id = Int(m["obj_id"], 0), obj_value = Int(m["obj_value"], 0),
					title = m["text"].ToString(), comment = "", insert_date = Fmt(c.Now), to_date = Fmt(c.Now.AddDays(30)),
				};
				list.Add(new JsonObject { ["mission"] = MissionBody(c, m), ["present"] = PresentRow(c.User, p) });
			}
			return list;
		}

		const int IP_CATEGORY = 4;	// AppDefine.EventType.IP

		/// <summary>IP イベントの星の累計 (check_1 8 のミッションの counter "ip_star:イベント"): 届いたミッションはクリアの時に受け取り済み、報酬はプレゼントボックスへ</summary>
		static void IpStarMissions(Ctx c, int ev)
		{
			c.User.counters["ip_star:" + ev] = c.User.stages.Values.Where(r => r.category == IP_CATEGORY && r.event_id == ev).Sum(r => (r.star_1 > 0 ? 1 : 0) + (r.star_2 > 0 ? 1 : 0) + (r.star_3 > 0 ? 1 : 0));
			foreach (JsonObject m in Defs("missions").Where(m => Int(m["event_id"], 0) == ev && MissionState(c.User, m) == 2).ToList())
			{
				c.User.missions[MId(m)] = 3;
				AddPresent(c, Int(m["obj_kind"], 0), Int(m["obj_id"], 0), Int(m["obj_value"], 0), m["text"].ToString());
			}
		}

		// ================================================================ イベント

		static JsonObject EventRow(Ctx c, JsonObject e)
		{
			string from = Fmt(c.Now.Date.AddDays(Int(e["from_days"], -1))), to = Fmt(c.Now.Date.AddDays(Int(e["to_days"], 30)));
			return new JsonObject
			{
				["id"] = Int(e["id"], 0), ["type"] = Int(e["type"], 4), ["name"] = e["name"].ToString(), ["from_date"] = from, ["to_date"] = to,
				["info_start"] = from, ["info_end"] = to, ["reward_category"] = Int(e["reward_category"], 1), ["current_schedule_id"] = Int(e["current_schedule_id"], 1),
			};
		}

		static int Points(User u, int ev) { return u.event_points.TryGetValue(ev, out int p) ? p : 0; }

		/// <summary>ポイントの多い順 (同点は先に登録した順)</summary>
		static List<User> Ranked(int ev)
		{
			return Program.Store.users.Values.Where(u => Points(u, ev) > 0).OrderByDescending(u => Points(u, ev)).ThenBy(u => int.Parse(u.user_id)).ToList();
		}

		/// <summary>イベントの順位: ポイントのある人の順 (Ranked)、ポイントが無ければその後</summary>
		static int Place(User u, int ev)
		{
			List<User> ranked = Ranked(ev);
			return ranked.Contains(u) ? ranked.IndexOf(u) + 1 : ranked.Count + 1;
		}

		static JsonObject RankRow(User u, int rank, int score)
		{
			return new JsonObject
			{
				["rank"] = rank, ["user_id"] = int.Parse(u.user_id), ["crypted_user_id"] = u.crypted_user_id, ["name"] = u.user_name, ["score"] = score,
				["chara_id_1"] = u.main_card_id, ["chara_skill_level_1"] = u.cards.Find(x => x.card_id == u.main_card_id)?.skill_level ?? 1,
				["sns_icon_url"] = "", ["pinbatch_id"] = 0, ["pinbatch_group_id"] = 0, ["pinbatch_level"] = 0, ["login_date_kind"] = "",
			};
		}

		static JsonObject RankingList(Ctx c, int ev, int offset, int limit)
		{
			List<User> ranked = Ranked(ev);
			JsonObject e = Def("events", ev);
			int my = ranked.IndexOf(c.User) + 1;
			var info = new JsonObject
			{
				["event_id"] = ev, ["schedule_id"] = e != null ? Int(e["current_schedule_id"], 1) : 0, ["category"] = 1, ["name"] = e?["name"]?.ToString() ?? "",
				["ranking_state"] = e != null ? 0 : 1,
			};
			if (e != null) { JsonObject row = EventRow(c, e); info["from_date"] = row["from_date"].DeepClone(); info["to_date"] = row["to_date"].DeepClone(); }
			return new JsonObject
			{
				["all"] = Arr(ranked.Skip(offset).Take(limit), u => RankRow(u, ranked.IndexOf(u) + 1, Points(u, ev))), ["count"] = ranked.Count,
				["info"] = info, ["my"] = RankRow(c.User, my, Points(c.User, ev)), ["friend"] = new JsonArray(),
			};
		}

		/// <summary>event_ranking_list: { schedule_id: { 順位: EventRankingList } }</summary>
		static JsonNode RankingPlaces(Ctx c, int ev, int from, int to)
		{
			List<User> ranked = Ranked(ev);
			JsonObject e = Def("events", ev);
			var places = new JsonObject();
			for (int i = Math.Max(1, from); i <= Math.Min(to, ranked.Count); i++)
			{
				User u = ranked[i - 1];
				places[i.ToString()] = new JsonObject
				{
					["user_id"] = int.Parse(u.user_id), ["name"] = u.user_name, ["chara_id"] = u.main_card_id, ["total_point"] = Points(u, ev),
					["high_score"] = u.event_high.TryGetValue(ev, out int h) ? h : 0, ["total_score"] = Points(u, ev), ["is_own"] = u == c.User, ["rank"] = i,
				};
			}
			return new JsonObject { [(e != null ? Int(e["current_schedule_id"], 1) : 0).ToString()] = places };
		}

		static bool EventActive(Ctx c, JsonObject e)
		{
			return c.Now >= c.Now.Date.AddDays(Int(e["from_days"], -1)) && c.Now < c.Now.Date.AddDays(Int(e["to_days"], 30));
		}

		/// <summary>イベントの報酬 (イベント 0 は週替わり)。各行の list が返答の一覧名</summary>
		static List<JsonObject> RewardDefs(int ev)
		{
			JsonArray a = ev == 0 ? Cat["weekly_rewards"].AsArray() : Def("events", ev)?["rewards"] as JsonArray;
			return a == null ? new List<JsonObject>() : a.Select(x => x.AsObject()).ToList();
		}

		static string RewardKey(int ev, JsonObject r) { return ev + ":" + r["list"] + ":" + r["id"]; }

		/// <summary>報酬の基準: group は全員のポイント、high_score はハイスコア、ほかは自分のポイント (週替わりは今週のスコア)</summary>
		static int Measure(Ctx c, int ev, string list)
		{
			if (ev == 0) return WeekScore(c.User, Week(c.Now));
			if (list == "group") return Program.Store.users.Values.Sum(u => Points(u, ev));
			if (list.Contains("high_score")) return c.User.event_high.TryGetValue(ev, out int h) ? h : 0;
			return Points(c.User, ev);
		}

		/// <summary>報酬の一覧と受取状態 (EventRewardReceiveInfo / EventScoreRewardInfoList.RewardInfo)</summary>
		static JsonObject RewardStatus(Ctx c, int ev, params string[] lists)
		{
			var o = new JsonObject();
			foreach (string list in lists)
			{
				o[list] = Arr(RewardDefs(ev).Where(r => r["list"].ToString() == list), r =>
				{
					bool got = c.User.rewards_received.TryGetValue(RewardKey(ev, r), out string date);
					return new JsonObject
					{
						["event_id"] = ev, ["reward_id"] = Int(r["id"], 0), ["point"] = Int(r["point"], 0), ["score"] = Int(r["point"], 0),
						["is_received"] = got, ["reward_date"] = got ? date : "",
					};
				});
			}
			return o;
		}

		/// <summary>届いた報酬をプレゼントに入れ、一覧ごとのプレゼントと基準値を返す (EventReceiveRewardListInfo / EventReward)</summary>
		static JsonObject GiveRewards(Ctx c, int ev)
		{
			var o = new JsonObject();
			foreach (JsonObject r in RewardDefs(ev))
			{
				string list = r["list"].ToString();
				if (o[list] == null) { o[list] = new JsonArray(); o[list + "_point"] = new JsonArray(); }
				if (c.User.rewards_received.ContainsKey(RewardKey(ev, r)) || Measure(c, ev, list) < Int(r["point"], 0)) continue;
				c.User.rewards_received[RewardKey(ev, r)] = Fmt(c.Now);
				Present p = AddPresent(c, Int(r["obj_kind"], 0), Int(r["obj_id"], 0), Int(r["obj_value"], 0), (Def("events", ev)?["name"]?.ToString() ?? "Weekly") + " reward");
				o[list].AsArray().Add(PresentRow(c.User, p));
				o[list + "_point"].AsArray().Add(Int(r["point"], 0));
			}
			return o;
		}

		/// <summary>次の報酬まで (EventNextRewardInfo.Reward は key = point、EventNextRewardScore.Score は key = score)。残りが無ければ reward は null (全て達成)</summary>
		static JsonObject NextReward(Ctx c, int ev, string list, string key)
		{
			int have = Measure(c, ev, list);
			JsonObject next = RewardDefs(ev).Where(r => r["list"].ToString() == list && Int(r["point"], 0) > have).OrderBy(r => Int(r["point"], 0)).FirstOrDefault();
			var reward = new JsonArray();
			if (next != null) reward.Add(new JsonObject { ["category"] = 0, ["reward_number"] = Int(next["id"], 0), ["obj_kind"] = Int(next["obj_kind"], 0), ["obj_id"] = Int(next["obj_id"], 0), ["obj_value"] = Int(next["obj_value"], 0) });
			return new JsonObject { [key] = have, ["next_" + key] = next != null ? Int(next["point"], 0) : 0, ["rest_" + key] = next != null ? Int(next["point"], 0) - have : 0, ["reward"] = next != null ? reward : null };
		}

		// ================================================================ 友達

		static IEnumerable<User> Users(IEnumerable<string> ids)
		{
			return ids.Select(id => Program.Store.users.TryGetValue(id, out User u) ? u : null).Where(u => u != null);
		}

		static User Target(Ctx c)
		{
			if (!Program.Store.users.TryGetValue(c.I("target_user_id").ToString(), out User u)) throw new ApiError(30072, "no user " + c.I("target_user_id"));
			return u;
		}

		/// <summary>自分でなく、フレンドでも、どちらかの申請中でもない相手に申請できる</summary>
		static bool CanRequest(User me, User to)
		{
			return to != me && !me.friends.Contains(to.user_id) && !to.requests_from.Contains(me.user_id) && !me.requests_from.Contains(to.user_id);
		}

		static JsonObject FriendRow(User me, User u)
		{
			return new JsonObject
			{
				["user_id"] = int.Parse(u.user_id), ["crypted_user_id"] = u.crypted_user_id, ["name"] = u.user_name, ["login_date"] = u.login_day,
				["chara_id_1"] = u.main_card_id, ["chara_id_1_skill_level"] = u.cards.Find(x => x.card_id == u.main_card_id)?.skill_level ?? 1,
				["is_heart"] = 0, ["friend"] = CanRequest(me, u), ["facebook"] = 0, ["twitter"] = 0, ["sns_image"] = "", ["pinbatch_id"] = 0, ["login_date_kind"] = "",
			};
		}

		/// <summary>その週の月曜 0 時 (puzzle_schedule_weekly・フレンドランキングの週)</summary>
		static DateTime Week(DateTime now) { return now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7)); }

		static int WeekScore(User u, DateTime week) { return u.counters.TryGetValue("week:" + week.ToString("yyyyMMdd"), out int v) ? v : 0; }

		/// <summary>自分とフレンドの、その週のスコアの多い順</summary>
		static List<User> FriendRanked(User me, DateTime week)
		{
			return Users(me.friends).Append(me).OrderByDescending(u => WeekScore(u, week)).ThenBy(u => int.Parse(u.user_id)).ToList();
		}

		/// <summary>先週のフレンドランキングの報酬を週に一度プレゼントに入れる (4 人以上のとき。4 位以下は rank 4 の報酬)</summary>
		static JsonNode RankingReward(Ctx c)
		{
			DateTime last = Week(c.Now).AddDays(-7);
			string key = "ranking_reward:" + last.ToString("yyyyMMdd");
			List<User> ranked = FriendRanked(c.User, last);
			if (c.User.counters.ContainsKey(key) || ranked.Count < 4 || WeekScore(c.User, last) <= 0) return new JsonArray();
			c.User.counters[key] = 1;
			int rank = ranked.IndexOf(c.User) + 1;
			var list = new JsonArray();
			foreach (JsonNode r in Cat["friend_ranking"]["rewards"].AsArray().Where(r => Int(r["rank"], 0) == Math.Min(rank, 4)))
				list.Add(PresentRow(c.User, AddPresent(c, Int(r["obj_kind"], 0), Int(r["obj_id"], 0), Int(r["obj_value"], 0), "Friend ranking reward")));
			return new JsonArray(new JsonObject { ["rank"] = rank, ["list"] = list });
		}

		// ================================================================ プレゼント

		static Present AddPresent(Ctx c, int kind, int id, int value, string title)
		{
			var p = new Present
			{
				id = c.User.next_present_id++, type = 3 /* 報酬 */, obj_kind = kind, obj_id = id, obj_value = value, title = title, comment = "",
				insert_date = Fmt(c.Now), to_date = Fmt(c.Now.AddDays(CfgI("present_days"))),
			};
			c.User.presents.Add(p);
			return p;
		}

		static JsonObject PresentRow(User u, Present p)
		{
			return new JsonObject
			{
				["id"] = p.id, ["kind"] = p.kind, ["type"] = p.type, ["from_user_id"] = 0, ["from_name"] = "", ["user_id"] = int.Parse(u.user_id),
				["status"] = p.status, ["obj"] = Obj(p.obj_kind, p.obj_id, p.obj_value), ["title"] = p.title, ["comment"] = p.comment,
				["chara_id_1"] = 0, ["sns_image"] = "", ["from_date"] = p.insert_date, ["to_date"] = p.to_date,
				// expired_flag が 0 でなければ「期限なし」と出る (PresentEndlessItem)。ここのプレゼントはすべて to_date までの期限つき
				["insert_date"] = p.insert_date, ["update_date"] = p.insert_date, ["expired_flag"] = 0,
			};
		}

		static bool Expired(Ctx c, Present p) { return p.to_date != "" && Parse(p.to_date) <= c.Now; }

		static JsonNode Receive(Ctx c, Present p)
		{
			p.status = 1;
			JsonObject chara = Grant(c, p.obj_kind, p.obj_id, p.obj_value);
			var o = new JsonObject { ["kind"] = p.kind, ["id"] = p.id, ["result"] = true };
			if (chara != null) o["chara"] = chara;
			return o;
		}
	}
}
