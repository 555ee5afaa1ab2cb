/*
 * Defines the board layout, timing, stage-rule and board-bit constants and the enums shared by the
 * puzzle code. It also has static helpers that map a category number to its band and build a
 * BoardBitType from a category and a kind. A category picks a base index (10, 100, 200, 300, 400
 * or 450) and the kind is added to it, so the enum values in each band must stay in step with the
 * kind numbers used with that category. PUZZLE_VERTICAL_LIMIT_Y is the only member that reads game
 * state, asking PuzzleStageSelectInfo whether a villains stage is selected. The class is also a
 * SingletonMonoBehaviour whose lifecycle overrides do nothing.
 */
using UnityEngine;

public class PuzzleSetting : SingletonMonoBehaviour<PuzzleSetting>
{
    // 板情報
    public const int BOARD_MAX_SIZE_VERTICAL        = 9;    // バグるので9以下にしておく
    /// <summary>
    /// The index layout uses this width with PUZZLE_VERTICAL_MAX_LINE rows, 9 × 11 = 99 cells, and
    /// both PuzzlePointData and PuzzleMatchChecker depend on it.
    /// </summary>
    public const int BOARD_MAX_SIZE_HORIZONTAL      = 9;    // バグるので9以下にしておく
    public const int PUZZLE_VERTICAL_MAX_LINE       = 11;   // バグるので
    public const int PUZZLE_HORIZON_MAX_LINE        = 9;    // バグるので
    public const int BOARD_BASE_PIECE_SIZE          = 66;   // ピース1マスのサイズ
    /// <summary>
    /// These derive from the cell size: 66 × 9 = 594 wide and 66 × 11 = 726 tall, the same ranges
    /// PuzzlePointData.GetBoardIndexByPosition accepts.
    /// </summary>
    public const int PUZZLE_BOARD_BASE_WIDTH        = BOARD_BASE_PIECE_SIZE * BOARD_MAX_SIZE_HORIZONTAL; // パズル盤面横の最大サイズ
    public const int PUZZLE_BOARD_BASE_HEIGHT       = BOARD_BASE_PIECE_SIZE * PUZZLE_VERTICAL_MAX_LINE;  // パズル盤面縦の最大サイズ

    // アイテム系統
    public const int UP_ITEM_MOVEMENT_NUM = 5;      // ムーブアップアイテムの増える数

    // 移動回数・制限時間
    public const int NORMAL_MAX_MOVE                = 999;              // 制限回数の最大値
    public const int NORMAL_SCORE_MAX               = 9999999;          // スコア上限の最大値

    public const int WARNING_MOVE_COUNT             = 5;                // この値の数値になったら残り残数の警告表示が始まる  

    public const int WORLD_STAGE_NUM                = 10;               // マップに登録されるステージ数（最大）
    public const int MAX_STAGE_NUM_DEBUG            = 0;                // デバッグ用のステージ数
    public const int MAX_STAGE_NUM                  = 1000;             // ワールドステージ数の最大
    public const int MAX_EVENT_STAGE_NUM            = 99;               // イベントステージの最大数
    public const int DEBUG_STAGE_START_ID           = 1000;             // デバッグステージ開始前の値

    // 時間
    public const float EXCHANGE_PIECE_TIME          = 0.08f;    // ピース同士を置き換える時間
    public const float PIECE_FALL_DELAY_TIME        = 0.5f;     // ピースが落ち始める前の遅延時間
    public const float PIECE_FALL_TIME              = 0.05544f; // ピースが落ちる基本時間
    public const float PIECE_FALL_ACCEL             = 4.5f * 18.0f; // ピースが落ちる基本時間で割った加速度
    public const float PIECE_FALL_SLIDE_RATE        = 2.0f;     // 斜めに落ちるときの横移動の速度
    public const float PIECE_DELETE_SPEED_FOR_SP    = 2.0f;     // ピースが消えて行く速度（SPピース時）
    public const float PIECE_DELETE_SPEED_FOR_NORMAL= 2.0f;     // ピースが消えて行く速度（ノーマル時）

    public const float PIECE_BOUND_TIME             = 0.0f;     // ピースが反動で壊れた時の消え時間

    // ノーマルステージの情報
    public const int STAGE_RULE_CATEGORY_SCORE      = 999;      // 指定スコア以上ならクリア
    public const int STAGE_RULE_CATEGORY_ORDER      = 998;      // 指定ターゲットを倒すとクリア
    public const int STAGE_RULE_CATEGORY_DROP       = 997;      // 指定お邪魔を回収するとクリア
    public const int STAGE_RULE_CATEGORY_STATUE     = 996;      // 指定の板の上にある駒10個を同時に解除しろ
    public const int STAGE_RULE_CATEGORY_SPECIAL    = 900;      // スペシャルルール

    // クリア条件
    public const int CLEAR_STAR_MAX_NUM             = 3;        // 星の個数はmax3個までで一応固定

    // 情報取得用
    public const short ORDER_CONDITIONS_MAX         = 3;        // オーダーの条件

    // 板情報のビット情報（ちゃんと分かりやすく省いた型情報なので注意）
    public const int                BOARD_BIT_PIECE_BASE_INDEX      = 10;
    /// <summary>
    /// ConvertTargetToBoardBitType adds a kind number to one of these bases. Kind 0 in the piece
    /// band is BoardBitType.Normal (10), and kind 0 in the gimmick band is Grass1 (100).
    /// </summary>
    public const int                BOARD_BIT_GIMIC_BASE_INDEX      = 100;
    public const int                BOARD_BIT_BOARD_BASE_INDEX      = 200;
    public const int                BOARD_BIT_MARK_BASE_INDEX       = 300;
    public const int                BOARD_BIT_WARP_OUT_BASE_INDEX   = 400;
    public const int                BOARD_BIT_WARP_IN_BASE_INDEX    = 450;

    public const int                BOARD_BIT_MAX_INDEX	            = 1001;     // 110だとギミック透過で使ってるのでやめました
    
    /// <summary>
    /// Category bands are: below 100 a piece, 100 to 199 a gimmick, 200 to 299 a board, exactly 300
    /// a mark, 301 warp-out and 302 warp-in. Anything from 303 up matches no band.
    /// </summary>
    public const int                BOARD_CATEGORY_GIMIC        = 100;
    public const int                BOARD_CATEGORY_BOARD        = 200;
    public const int                BOARD_CATEGORY_MARK         = 300;
    public const int                BOARD_CATEGORY_WARP_OUT     = 301;
    public const int                BOARD_CATEGORY_WARP_IN      = 302;

    // 継続コインの種類
    public enum ContinueType : byte
    {
        Movement,       // ムーブ
        Time,           // 制限時間
        BombTurn,       // ボムターン
        
        Max,            // 種類数
    }

    // ステージルール備考欄
    public enum StageRule
    {
        None = 0,

        // 共通ルール
        CommonRule              = 100,  // 共通ルール
        /// <summary>
        /// Each group header shares its value with the group's first rule, so CommonRule and
        /// TargetScore are the same number. Converting such a value to a string may return either
        /// name.
        /// </summary>
        TargetScore             = 100,  // 目標スコア
        DropObstacle            = 101,  // お邪魔の配置数
        GimicTurn               = 102,  // ギミックターン
        PlacementLimit          = 103,  // 配置制限
        QuestionBoxProbability  = 104,  // ハテナ確率
        QuestionBoxLotteryCount = 105,  // ハテナ抽選回数
        WoodenBoxProbability    = 106,  // 木箱ピース変換確率

        // ブレイクルール
        BreakRule               = 200,  // 破壊ルール
        BreakVine               = 200,  // ツル
        BreakPot                = 201,  // 入れ物
        BreakLeaves             = 202,  // 枯葉
        BreakWoodenBox          = 203,  // 木箱

        // ドロップルール
        DropRule                = 300,  // 落下ルール
        DropFruits              = 300,  // 果物
        DropWarm                = 301,  // ワーム

        // オーダールール
        OrderRule               = 400,  // オーダールール
        OrderRed                = 400,  // オーダーレッド
        OrderBlue               = 401,  // オーダーブルー
        OrderPink               = 402,  // オーダーピンク
        OrderPurple             = 403,  // オーダーパープル
    }

    // 画像のソートオーダー(板の上に配置するもの
    public enum SortingOrderOnBoard
    {
        /// <summary>
        /// Negative orders sit behind pieces at 1 within the same sorting layer, since Unity draws
        /// higher sorting orders on top.
        /// </summary>
        Statue          = -2,

        Grass           = -1,   // 草

        OrderLow        = 0,    // 旧版の名前: マーク (駒の下)

        Piece           = 1,    // 駒
        SpIdleEffect    = 2,    // SP待機演出
        StonePlate      = 3,    // 変化する石版

        Rock            = 4,    // 岩

        Stone           = 5,    // 石

        Big             = 6,    // 根

        Pond            = 7,    // 池

        QuestionBox     = 8,    // ハテナ箱
        
        DryLeaves       = 20,    // 枯れ葉

        Board           = 50,   // 板上の演出

        MoleLine        = 51,   // モグラ演出
    }

    // クリア条件
    public enum ClearCondition : byte
    {
        Score = 0,			    // 目標スコアクリア
        DeleteObject,		// 特定のオブジェクトを削除すればクリアの場合
        DropObject,			// 特定のオブジェクトを決まった個数回収でクリアの場合
        Order,
        Statue,
        /// <summary>
        /// Max is fixed at 5, the count of the conditions above it. A condition appended after
        /// Statue would take 5 and collide with Max unless given its own value; ActionLimit and
        /// Multi lie outside that range.
        /// </summary>
        Max = 5,            // クリア条件の状態数
        ActionLimit = 6,    // ムーブ制限
        Multi = 100,        // 複数のクリア条件がある場合（ないだろうけど一応
    }

    public enum ActionLimitRule : byte
    {
        Move, // Move 移動できる回数
        Time, // Time 制限時間が減っていく
        Mole, // Mole モグラ（復活の呪文）が残り何回で隠れてしまう
        Max,
    }

    // 手數終了の条件
    public enum FailStatus : byte
    {
        /// <summary>
        /// Only movement, bomb and movementBomb have a continue kind in
        /// ConvertFailStatusToContinueKind.
        /// </summary>
        movement,		// 手數コイン系
        time,			// 時間
        bomb,			// ボムターン
        movementBomb,	// ムーブ制限 + ボム終了のセット
        timeBomb,		// 時間 + ボムターン終了のセット
        shuffleError,   // シャッフルで無くなくなってしまった
        targetError,    // 破壊できるものが無くなってしまった
        max,	// 一応最大数を取っておく
    };

    // 削除時の演出種類
    public enum ObjectDeleteKind : byte
    {
        LineBomb,   // ライン
        AreaBomb,   // 範囲
        ColorBomb,  // カラーボム
        Adjacent,   // 隣接
        AllBomb,    // 全消し
        Pair,       // ペア専用（たまに使用するので入れておく
        Skill,      // スキル専用（たまに使用するので入れておく
        Item,       // アイテム専用（たまに使用するので入れておく
        None,       // 演出なし

        Max,
    }

    public enum BoardBitType
    {
        //
        // 0～99 駒の種類 PIECE  - CategoryPieceKindより算出して、それ以外を0にしてビットシフトさせる
        //
        None            = -1,
        /// <summary>
        /// Values 0 to 99 are pieces, and colors run from Color1 (1) up to but excluding C_RANDOM
        /// (7). ConvertTargetToBoardBitType yields piece values only from 10 upward for
        /// non-negative kinds.
        /// </summary>
        ColorRandom     = 0,
        Color1,             // 緑	
        Color2,             // 赤	
        Color3,             // 黄	
        Color4,             // 黒	
        Color5,             // 白(ピンク)
        Color6,             // 白(ホワイト)
        C_RANDOM,           // 旧版の名前: 色の範囲の終わり (Color1 から C_RANDOM の手前までが色)
	
        Normal          = 10,   // ノーマルピース
        Stripe,                 // 線
        Border,                 // 壁
        Wrapping,               // 爆弾
        ColorBomb,              // レインボーボム
        DeadBomb,               // 犬のボム
        Mystery,                // ミステリーボム（ハテナ）
        Warm,                   // ワーム
        Drop1,                  // 果物1
        Drop2,                  // 果物2
        ButterFly,              // ちょう
        Skill,                  // スキルゲージ
        TurnPlus,               // ターン回復
        WoodenBox,              // 木箱(黄色確定し、ロックを外すと解除に置き換わる)
        WoodenBoxHit,
	
        // 
        // 100～199 ギミックの種類 - 板の上にあるタイプの物
        //
        Grass1  = 100,          // 草(繰り返し2つで一つのアニメーション。最後の一つがなくなると終わり
        Grass2,
        Big1,                   // 根・大(灰色)(繰り返し4つで一つのアニメーション
        Big2,
        Big3,
        Big4,                   
        StonePlate1,            // 石版(白)
        StonePlate2,            // 石版(黄)
        Stone,                  // 石
        Pond,                   // 池
        FreezePond,             // 氷池
        /// <summary>
        /// Explicit values fix positions inside the band: 111 is skipped before Statue1_1, and 122
        /// and 123 are skipped before QuestionBox1.
        /// </summary>
        Statue1_1 = 112,        // 石像1-1
        Statue1_2,              // 石像1-2
        Statue2_3,              // 石像2-3
        MoleLine,               // モグラのライン
        HoneyComb1,             // 巣１
        HoneyComb2,             // 巣２
        DryLeaves,              // 枯れ葉
        Rock,                   // 岩
        StatueFloor1,           // 石像床１
        StatueFloor2,           // 石像床２
        QuestionBox1 = 124,     // ハテナ箱（灰
        QuestionBox2,           // ハテナ箱（オレンジ
        QuestionBox3,           // ハテナ箱（赤
        QuestionBox4,           // ハテナ箱（青
        QuestionBox5,           // ハテナ箱（ブラウン
        QuestionBox6,           // ハテナ箱（ピンク
        QuestionBox7,           // ハテナ箱（ゴールド
        
        //
        // 200～299 板の消え方 - 板は透過かどうかだけ
        //
        NoThrough = 200,        // 駒の消え不可
        Through,                // 駒の消え可
        /// <summary>
        /// 202 is skipped before MoleEnd.
        /// </summary>
        MoleEnd = 203,          // モグラの終点
        NoThroughSpace,         // 板も駒もないが消えない
        ThroughSpace,           // 空白ピースでかつ消えられるもの
        
        //
        // 300～399 マーキング、マーク用
        //
        DropEnableMark = 300,   // 降ってくる
        BrickLeft,              // 左にブロックあり
        BrickBottom,            // 下にブロックあり
        BrickLeftBottom,        // 左下にブロック
        PieceCreateMark,        // 降ってくる（お邪魔含む）
        HoleMark,               // ホール
        
        //
        // 400～
        //
        WarpOut1 = 400,
        WarpOut2,
        WarpOut3,
        WarpOut4,
        WarpOut5,
        WarpOut6,
        WarpOut7,
        WarpOut8,
        WarpOut9,

        //
        // 450～
        //
        WarpIn1 = 450,
        WarpIn2,
        WarpIn3,
        WarpIn4,
        WarpIn5,
        WarpIn6,
        WarpIn7,
        WarpIn8,
        WarpIn9,

        //
        // 900～
        //
        RotateLeft      = 900,
        RotateRight,
        RotateUp,
        RotateDown,
        
        AddLife0        = 910,
        AddLife1,
        AddLife2,
        AddLife3,
        AddLife4,
        AddLife5,
        AddLife6,
        AddLife7,
        AddLife8,
        AddLife9,

        //
        // ミッション用(1000～)
        // ※ミッション専用のマーク処理という都合上、どの駒やギミックとも重複できます
        //
        MissiontTargetArea  = 1000, // 指定の座標に配置
        
        /// <summary>
        /// Max equals BOARD_BIT_MAX_INDEX; any computed index at or above it converts to None.
        /// </summary>
        Max = BOARD_BIT_MAX_INDEX,
	};

    public enum OrderConditionsIndex
    {
        /// <summary>
        /// Values run from 1000 to colorBombW at 1014 with MAX at 1015, fifteen conditions in all.
        /// </summary>
        color_1     = 1000,
        color_2,
        color_3,
        color_4,
        color_5,
        color_6,
        stripe,         // 横消し
        wrapping,       // 爆弾
        colorBomb,      // レインボー
        stripeBoarder,  // 横消し+ボーダーの組み合わせ
        stripeWrapping, // 横消し+爆弾の組み合わせ
        stripeColorBomb,// 横消し+レインボーの組み合わせ
        wrappingW,      // 爆弾 + 爆弾の組み合わせ
        wrappingColorBomb,// 爆弾 + レインボーの組み合わせ
        colorBombW,     // レインボー + レインボーの組み合わせ

        MAX,
    }

    /// <summary>
    /// 表示用関数
    /// </summary>
    static public int PUZZLE_VERTICAL_LIMIT_Y
    {
        // Read on every access: 10 normally and 8 on a villains stage. IsEnablePoint treats it as
        // an exclusive upper bound for y.
        get
        {
            // イベントステージなら縦の制限が下がる
            if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().IsVillainsStage)
            {
                return PUZZLE_VERTICAL_MAX_LINE - 3;
            }
            return PUZZLE_VERTICAL_MAX_LINE - 1;
        }
    }
    /// <summary>
    /// 8 on the 9-wide board; IsEnablePoint treats it as an inclusive bound for x.
    /// </summary>
    static public int PUZZLE_HORIZONTAL_LIMIT_X { get { return BOARD_MAX_SIZE_HORIZONTAL - 1; } }

    /// <summary>
    /// ゲーム終了タイプをMAPのコンティニュー表現に変更
    /// </summary>
    static public AppDefine.ContinueKind ConvertFailStatusToContinueKind(FailStatus status)
    {
        Log.i("@@ ConvertFailStatusToCntinueKind(" + status + ")");

        // time, timeBomb, shuffleError, targetError and max all fall through to ContinueKind.None.
        switch (status)
        {
            case FailStatus.movement:   return AppDefine.ContinueKind.Turn0;
            case FailStatus.bomb:       return AppDefine.ContinueKind.Bomb;
            case FailStatus.movementBomb: return AppDefine.ContinueKind.TurnAndBomb;
        }

        return AppDefine.ContinueKind.None;
    }

    /// <summary>
    /// 駒か
    /// </summary>
    static public bool IsPieceCategory(int targetCategory)
    {
        // Every value below 100 counts as a piece, negative ones included.
        if( targetCategory < BOARD_CATEGORY_GIMIC )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ギミックか
    /// </summary>
    static public bool IsGimicCategory(int targetCategory)
    {
        if (targetCategory < BOARD_CATEGORY_GIMIC) { return false; }
        if (BOARD_CATEGORY_BOARD <= targetCategory) { return false; }
        return true;
    }

    /// <summary>
    /// 板情報か
    /// </summary>
    static public bool IsBoardCategory(int targetCategory)
    {
        if (targetCategory < BOARD_CATEGORY_BOARD) { return false; }
        if (BOARD_CATEGORY_MARK <= targetCategory) { return false; }

        return true;
    }

    /// <summary>
    /// マーク情報か
    /// </summary>
    static public bool IsMarkCategory(int targetCategory)
    {
        if(targetCategory < BOARD_CATEGORY_MARK) { return false; }
        // Bounded by 300 and 301, so only 300 is a mark.
        if(BOARD_CATEGORY_WARP_OUT <= targetCategory) { return false; }

        return true;
    }

    /// <summary>
    /// ワープアウト情報か
    /// </summary>
    static public bool IsWarpOutCategory(int targetCategory)
    {
        return (targetCategory == BOARD_CATEGORY_WARP_OUT);
    }

    /// <summary>
    /// ワープイン情報か
    /// </summary>
    static public bool IsWarpInCategory(int targetCategory)
    {
        return (targetCategory == BOARD_CATEGORY_WARP_IN);
    }

    /// <summary>
    /// BoardBitType判定
    /// </summary>
    static public BoardBitType ConvertTargetToBoardBitType(int targetCategory, int targetKind)
    {
        // A category of 1001 or more returns None at once. A category matching no band, such as
        // 303 to 1000, keeps bitIndex at -1, which also casts to None.
        if( targetCategory >= BOARD_BIT_MAX_INDEX )
        {
            return BoardBitType.None;
        }

        int bitIndex = -1;
        
        if (IsPieceCategory(targetCategory))
        {
            // Example: category 5 with kind 3 gives 13, Wrapping; category 150 with kind 8 gives
            // 108, Stone.
            bitIndex = BOARD_BIT_PIECE_BASE_INDEX + targetKind;
        }
        else if (IsGimicCategory(targetCategory))
        {
            bitIndex = BOARD_BIT_GIMIC_BASE_INDEX + targetKind;
        }
        else if (IsBoardCategory(targetCategory))
        {
            bitIndex = BOARD_BIT_BOARD_BASE_INDEX + targetKind;
        }
        else if (IsMarkCategory(targetCategory))
        {
            bitIndex = BOARD_BIT_MARK_BASE_INDEX + targetKind;
        }
        else if (IsWarpOutCategory(targetCategory))
        {
            bitIndex = BOARD_BIT_WARP_OUT_BASE_INDEX + targetKind;
        }
        else if (IsWarpInCategory(targetCategory))
        {
            bitIndex = BOARD_BIT_WARP_IN_BASE_INDEX + targetKind;
        }

        // 最大値チェック
        if( BOARD_BIT_MAX_INDEX <= bitIndex )
        {
            // A sum that reaches 1001 becomes -1, which is None. A smaller sum that names no
            // member, such as 111, is still cast and comes back as an unnamed enum value.
            bitIndex = -1;
        }

        return (BoardBitType)bitIndex;
    }

    //----------------------------------------------------------
    //  *abstract methods
    //----------------------------------------------------------
    protected override void Initialize() { }
    /// <summary>
    /// Both lifecycle hooks are empty, and all other members are constants, enums or statics, so
    /// none of them depend on an instance.
    /// </summary>
    protected override void Release() { }
}
