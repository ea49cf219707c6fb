/*
 * Loads a map's tables and resources over several frames, runs a share dialog that opens a tweet
 * page and grants points, and downloads data files to local storage. coroutine_map_res_read runs
 * one step per frame, calling map_emy_tbl_get and map_ex_ptn_tbl_get among many loaders;
 * coroutine_pha tells it whether to reload images. twitter_ctrl and twitter_draw share
 * twitter_req_stat, twitter_req_time, twitter_req_mode and twitter_sel_idx, and a confirmed share
 * calls daily_chk and twitter_url_req. coroutine_data_download and coroutine_data_chk fetch files
 * with WWW and report progress in the data_download_* fields. They write through down_file_write,
 * and its data_download_end_flg result decides whether each next step runs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine.UI;
using System.Text;

public partial class gameSystem {
    // ツイート画面
    int twitter_req_stat;                   // 0 : 閉じている、1 : 開く途中、2 : 入力待ち
    /// <summary>
    /// Counted up in state 1. twitter_ctrl moves to state 2 once it reaches 5, and while it is
    /// below 5 twitter_draw scales the window by it.
    /// </summary>
    int twitter_req_time;                   // 開くフレーム数
    /// <summary>
    /// Picks the message text and the reward. Modes 4 to 7 index the four-entry damage and point
    /// tables by mode minus 4. A share in any mode outside 0, 1, 2 and 4 to 7 closes the dialog
    /// without posting anything.
    /// </summary>
    int twitter_req_mode;                   // 0 : 毎日、1,2 : 練成、4..7 : ダメージ記録
    /// <summary>
    /// A matching key flips it with (idx + 1) &amp; 1, so 0 becomes 1 and 1 becomes 0. A touch sets
    /// it from get_sc_key_idx. A nonzero value on confirm means share.
    /// </summary>
    int twitter_sel_idx;                    // 0 : やめる、1 : つぶやく

    // データのダウンロード
    string dl_fname;                        // サーバー上のファイル名の頭
    /// <summary>
    /// down_file_write sets 1 or 3 and the coroutines set 2 on a network error or time-out. Each
    /// download step goes on only while the flag is 1, and it is reset to 0 before the next
    /// request.
    /// </summary>
    int data_download_end_flg;              // 0 : 処理中、1 : 成功、2 : 通信失敗、3 : 書き込み失敗
    /// <summary>
    /// Derived as progress * 100, so a progress of 0.42 shows 42. It is forced to 100 once a file
    /// has arrived and set back to 0 on failure.
    /// </summary>
    short data_download_progress_add;       // 処理中ファイルの進み (%)
    /// <summary>
    /// The last WWW progress value seen. Any change from it resets the stall counter.
    /// </summary>
    float data_download_progress_keep;      // 前回の進み (0..1)
    /// <summary>
    /// Only coroutine_data_chk increments it. After 300 frames without a progress change that
    /// request counts as timed out.
    /// </summary>
    int data_download_progress_time_out;    // 進みが止まっているフレーム数
    /// <summary>
    /// Set to now plus 10 seconds when a request starts. During the second request of
    /// coroutine_data_download, each change in the bytes received moves it to now plus 1 second.
    /// Once it has passed, the wait loop stops.
    /// </summary>
    DateTime photon_www_time_out;           // 通信の期限
    /// <summary>
    /// Byte count seen at the last check, used to tell whether new bytes arrived since the previous
    /// frame.
    /// </summary>
    long www_load_size;                     // 受け取ったバイト数
    /// <summary>
    /// The coroutine runs its image stage only when this is 1 on entry. It sets 2 once that stage
    /// is past and 0 at the end.
    /// </summary>
    int coroutine_pha;                      // マップ読み込みの段階 (1 : 画像も読む、2 : 後半)

    /// <summary>
    /// マップの敵グループを読む (ファイル種類 2 : 横数、縦数 (2 バイトずつ)、1 マス 1 バイト、-1 : 敵なし)
    /// </summary>
    private void map_emy_tbl_get(gameSystem.GameLib app, int map_no, int pla_no)
    {
        // map_data_read fills any_buff with file type 2 for this map's index and returns the byte
        // count. At 4 bytes or fewer, w and h stay 0 and every cell below becomes -1.
        int len = this.map_data_read(app, 2, this.gctrl_map_idx_get(app, map_no, pla_no), app.any_buff);
        int w = 0, h = 0;
        if (len > 4)
        {
            // Only the low byte of each 2-byte size field is used, so each size read here is
            // between 0 and 255.
            w = app.any_buff[0] & 0xff;
            h = app.any_buff[2] & 0xff;
        }
        // Cleared first, so a map whose file has no group cell ends with 0.
        app.map_emy_flg = 0;
        // Rows are filled up to the first null row. Cells beyond the file's width or height get
        // -1.
        for (int i = 0; i < app.map_emy_data.Length && app.map_emy_data[i] != null; i++)
        {
            for (int j = 0; j < app.map_emy_data[i].Length; j++)
            {
                // The file is stored row by row with width w, so cell (i, j) is at byte 4 + j * w
                // + i. With w = 20, cell (3, 2) reads byte 47.
                app.map_emy_data[i][j] = (sbyte)((i < w && j < h) ? app.any_buff[4 + j * w + i] : -1);
                if (app.map_emy_data[i][j] >= 0) app.map_emy_flg = 1;	// encounters run on a map with groups
            }
        }
    }

    /// <summary>
    /// マップの上乗せパーツを読む (ファイル種類 1 : 上乗せ、5 : 前面枠。形式はパーツファイルと同じで 0xffff は空き)
    /// </summary>
    private void map_ex_ptn_tbl_get(gameSystem.GameLib app, int map_no, int pla_no)
    {
        // Both passes use the same map index. Layer 0 reads file type 1 into map_ex_data and its
        // hit table, and layer 1 reads file type 5 into map_ex2_data.
        int idx = this.gctrl_map_idx_get(app, map_no, pla_no);
        for (int layer = 0; layer < 2; layer++)
        {
            // any_buff is reused, so the first layer's bytes are overwritten when the second read
            // runs.
            int len = this.map_data_read(app, (layer == 0) ? 1 : 5, idx, app.any_buff);
            int w = 0, h = 0;
            // An empty or header-only file leaves w and h at 0, so every cell of that layer takes
            // 0xffff and is treated as empty.
            if (len > 4)
            {
                w = app.any_buff[0] & 0xff;
                h = app.any_buff[2] & 0xff;
            }
            for (int i = 0; i < app.map_ex_data.Length && app.map_ex_data[i] != null; i++)
            {
                for (int j = 0; j < app.map_ex_data[i].Length; j++)
                {
                    int ptn = 0xffff;
                    if (i < w && j < h)
                    {
                        // Each cell is a little-endian 2-byte part number after the 4-byte header.
                        // With w = 20, cell (3, 2) starts at 4 + (2 * 20 + 3) * 2 = 90, and its
                        // value is buff[91] * 256 + buff[90].
                        int p = 4 + (j * w + i) * 2;
                        ptn = ((app.any_buff[p + 1] & 0xff) << 8) | (app.any_buff[p] & 0xff);
                    }
                    if (layer == 0)
                    {
                        app.map_ex_data[i][j] = (sbyte)((ptn == 0xffff) ? -1 : ptn);
                        // Empty cells get hit value 0. Other cells take the value chgWlk holds for
                        // that part number.
                        app.map_ex_data_hit[i][j] = (short)((ptn == 0xffff) ? 0 : app.chgWlk[ptn]);
                    }
                    else
                    {
                        app.map_ex2_data[i][j] = (sbyte)((ptn == 0xffff) ? -1 : ptn);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the share dialog. State 1 counts 5 opening frames, state 2 takes input, and state 0 is
    /// closed. close_mode is 1 to close without sharing and 2 to share.
    /// </summary>
    private void twitter_ctrl(gameSystem.GameLib app)
    {
        // Set when a touch picks an option. The option then confirms in the same frame, as the
        // select key would.
        int touch_sel = 0;
        int close_mode = 0;
        string tweet_str;
        // Full-width damage figures for the Japanese text. e_dmg_str holds the same four values in
        // ASCII. Both are indexed by mode minus 4.
        string[] dmg_str = new string[]
        {
        "１００００００００",
        "５００００００００",
        "１０００００００００",
        "５０００００００００"
        };
        string[] e_dmg_str = new string[]
        {
        "10000000",
        "50000000",
        "100000000",
        "500000000"
        };
        // Points granted for a damage-record share, indexed by mode minus 4. twitter_draw keeps
        // its own copy of this table to show the amount, so the two copies must match.
        int[] point_tbl = new int[]
        {
        5,
        10,
        KEY_DIR_1,
        KEY_DIR_6
        };
        // Outside a menu, the key sprites are hidden on each frame the dialog runs and shown again
        // when it closes.
        if (app.mnuFlg == 0)
        {
            shared_data.key_spr_not_draw = 1;
        }
        // State 0 falls to default and only reaches the input reset at the end.
        switch (this.twitter_req_stat)
        {
            case 1:
                this.twitter_req_time++;
                if (this.twitter_req_time >= 5)
                {
                    this.twitter_req_stat = 2;
                }
                break;
            case 2:
                // A touch selection is read only while none of the joyCnt bits in this mask are
                // held.
                if ((app.joyCnt & 1225L) == 0L)
                {
                    if ((app.joyTrg & 49152L) != 0L)
                    {
                        this.twitter_sel_idx = this.get_sc_key_idx(app.joyTrg & 49152L);
                        touch_sel = 1;
                    }
                }
                // Soft key 1 cancels whatever option is selected. The select key or a touch
                // confirms, and shares only when twitter_sel_idx is nonzero.
                if ((app.joyTrg & _KEY_DIR_SOFT1) != 0L)
                {
                    this.snd_req_sub(app, KEY_DIR_10, 1);
                    close_mode = 1;
                }
                else if ((app.joyTrg & _KEY_DIR_SELECT) != 0L || touch_sel != 0)
                {
                    this.snd_req_sub(app, KEY_DIR_10, 1);
                    close_mode = 1;
                    if (this.twitter_sel_idx != 0)
                    {
                        close_mode = 2;
                    }
                }
                else if ((app.joyCnt & 192L) != 0L)
                {
                    this.snd_req_sub(app, KEY_DIR_9, 1);
                    // The sound plays and the two options swap while a matching joyCnt bit is set.
                    this.twitter_sel_idx = (this.twitter_sel_idx + 1 & 1);
                }
                // Both close modes return to state 0 in this frame, so from the next frame
                // twitter_draw draws nothing.
                if (close_mode >= 1)
                {
                    this.twitter_req_stat = 0;
                    if (app.mnuFlg == 0)
                    {
                        shared_data.key_spr_not_draw = 0;
                    }
                    if (close_mode == 2)
                    {
                        // The daily share grants 10 points only when daily_chk finds a new day,
                        // and mode 1 makes that check record today. The tweet page opens either
                        // way.
                        if (this.twitter_req_mode == 0)
                        {
                            if (this.daily_chk(app, 1) != 0)
                            {
                                this.kakin_point_add(app, 10);
                            }
                            if (gameSystem.japan)
                            {
                                // The map name is chosen by scr_hensu[260], the same index
                                // map_name_chk receives when a map loads.
                                tweet_str = string.Format("【アスディバインハーツ２】ただいま{0}を冒険中！", gameSystem.map_str[(int)app.scr_hensu[260]]);
                                this.twitter_url_req(app, new string[]
                                {
                                tweet_str,
                                "皆もKEMCOの超豪華『無料』ファンタジーRPG「アスディバインハーツ２」で遊ぼう！ #PRIRITEC #アスディバインハーツ２ "
                                });
                            }
                            else
                            {
                                tweet_str = string.Format("Playing Asdivine Hearts 2 in {0}!", gameSystem.e_map_str[(int)app.scr_hensu[260]]);
                                this.twitter_url_req(app, new string[]
                                {
                                tweet_str,
                                "Come try PRIRITEC's fantasy RPG ! #PRIRITEC #AsdivineHearts2 "
                                });
                            }
                        }
                        else if (this.twitter_req_mode == 1 || this.twitter_req_mode == 2)
                        {
                            // Modes 1 and 2 grant 10 points on every share, with no daily check.
                            this.kakin_point_add(app, 10);
                            if (gameSystem.japan)
                            {
                                // The rank text is entry mode + 2, so mode 1 uses entry 3 and mode
                                // 2 uses entry 4.
                                tweet_str = string.Format("【アスディバインハーツ２】練成で{0}練成に成功したよ！", this.gatya_rare_str_tbl[this.twitter_req_mode - 1 + 2 + 1]);
                                this.twitter_url_req(app, new string[]
                                {
                                tweet_str,
                                "皆もKEMCOの超豪華『無料』ファンタジーRPG「アスディバインハーツ２」で遊ぼう！ #PRIRITEC #アスディバインハーツ２ "
                                });
                            }
                            else
                            {
                                tweet_str = string.Format("Won {0} playing Safe Crackers!", this.e_gatya_rare_str_tbl[this.twitter_req_mode - 1 + 2 + 1]);
                                this.twitter_url_req(app, new string[]
                                {
                                tweet_str,
                                "Come try PRIRITEC's latest freemium RPG! #PRIRITEC #AsdivineHearts2 "
                                });
                            }
                        }
                        else if (this.twitter_req_mode >= 4 && this.twitter_req_mode <= 7)
                        {
                            // Modes 4 to 7 map to index 0 to 3 of the four-entry tables above.
                            // Mode 6, for example, sets scr_flg[225] and sys_save[79] and grants
                            // point_tbl[2].
                            app.scr_flg[223 + this.twitter_req_mode - 4] = 2;
                            this.kakin_point_add(app, point_tbl[this.twitter_req_mode - 4]);
                            // sys_save[77 + k] is set before sys_save is passed to data_idx_save,
                            // so the entry is included in that call.
                            app.sys_save[77 + this.twitter_req_mode - 4] = 1;
                            this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                            if (gameSystem.japan)
                            {
                                tweet_str = string.Format("【アスディバインハーツ２】億千万の円環で受付嬢に{0}のダメージを与えたよ！", dmg_str[this.twitter_req_mode - 4]);
                                this.twitter_url_req(app, new string[]
                                {
                                tweet_str,
                                "皆もKEMCOの超豪華『無料』ファンタジーRPG「アスディバインハーツ２」で遊ぼう！ #PRIRITEC #アスディバインハーツ２ "
                                });
                            }
                            else
                            {
                                tweet_str = string.Format("Did {0} damage in the Gazillion Challenge!", e_dmg_str[this.twitter_req_mode - 4]);
                                this.twitter_url_req(app, new string[]
                                {
                                tweet_str,
                                "Come try PRIRITEC's latest freemium RPG! #PRIRITEC #AsdivineHearts2 "
                                });
                            }
                        }
                    }
                    else if (this.twitter_req_mode >= 4 && this.twitter_req_mode <= 7)
                    {
                        // Declining a damage-record share sets its scr_flg slot to 0, while
                        // sharing sets it to 2, so the two outcomes stay apart.
                        app.scr_flg[223 + this.twitter_req_mode - 4] = 0;
                    }
                }
                break;
            default:
                break;
        }
        // Every call clears all input fields, even while the dialog is closed, so no key state
        // from this frame reaches input handling that runs later.
        app.joy = app.joyTrg = app.joyOld = app.joyCnt = app.joyCntPad = app.joyCntPadCnt = app.joy_wait = app.joy_mem = app.joyNowTrg = app.joyPad = 0L;
    }
    /// <summary>
    /// Draws the dialog in the state twitter_ctrl leaves. State 1 draws a dimmed screen and a
    /// window that grows each frame. State 2 draws the full window, the mode's message, a settings
    /// note and two option boxes. State 0 draws nothing.
    /// </summary>
    private void twitter_draw(gameSystem.GameLib app)
    {
        string[] sel_str = new string[]
        {
        "やめる",
        "つぶやく"
        };
        string[] e_sel_str = new string[]
        {
        "Quit",
        "Tweet"
        };
        string[] dmg_str = new string[]
        {
        "１００００００００",
        "５００００００００",
        "１０００００００００",
        "５０００００００００"
        };
        string[] e_dmg_str = new string[]
        {
        "10000000",
        "50000000",
        "100000000",
        "500000000"
        };
        // Must match twitter_ctrl's point_tbl, because the message shows the amount that
        // twitter_ctrl grants.
        int[] point_tbl = new int[]
        {
        5,
        10,
        KEY_DIR_1,
        KEY_DIR_6
        };
        switch (this.twitter_req_stat)
        {
            case 1:
                {
                    this.fillRectRGB(0, 0, 960, 640, -1308622848, 0, 1);
                    if (this.twitter_req_time < 5)
                    {
                        // Position and size scale together with twitter_req_time, and x is 480
                        // minus half the width and y is 283 minus half the height, so the window
                        // grows from its centre. After 5 frames the fixed window at (121, 143) is
                        // drawn.
                        this.window_draw(app, 480 - 359 * this.twitter_req_time * KEY_DIR_6 / 100, 283 - 140 * this.twitter_req_time * KEY_DIR_6 / 100, 718 * this.twitter_req_time * KEY_DIR_6 / 100, 280 * this.twitter_req_time * KEY_DIR_6 / 100, KEY_DIR_2, 0, 100);
                        return;
                    }
                    this.window_draw(app, 121, 143, 718, 280, KEY_DIR_2, 0, 100);
                    return;
                }
            case 2:
                {
                    this.fillRectRGB(0, 0, 960, 640, -1308622848, 0, 1);
                    this.window_draw(app, 121, 143, 718, 280, KEY_DIR_2, 0, 100);
                    this.__setColor(app, 16777215);
                    this.setShadowColor(app, 0);
                    // Message lines are placed at offsets from this baseline. The footer note sits
                    // 180 and 210 below it.
                    int text_y = 172;
                    if (this.twitter_req_mode == 0)
                    {
                        if (gameSystem.japan)
                        {
                            this.drawString_sub(app, "Twitterで冒険の内容を皆とシェアしてみませんか？", 480, text_y, 9);
                            this.drawString_sub(app, "メニューからのツイートで、貴重なアイテムとの交換や", 480, text_y + 60, 9);
                            this.drawString_sub(app, "武器練成などに使える、神聖石が１日１０個もらえます！", 480, text_y + 90, 9);
                        }
                        else
                        {
                            this.drawString_sub(app, "Would you like to share your adventures with those on Twitter?", 480, text_y, 9);
                            this.drawString_sub(app, "Get up to 10 Holy Stones a day with which to purchase", 480, text_y + 60, 9);
                            this.drawString_sub(app, "and win convenient items by tweeting about them!", 480, text_y + 90, 9);
                        }
                    }
                    else if (this.twitter_req_mode == 1 || this.twitter_req_mode == 2)
                    {
                        if (gameSystem.japan)
                        {
                            this.drawString_sub(app, "おめでとうございます！", 480, text_y, 9);
                            // Entry mode + 2 of the rank table names the result, matching the text
                            // twitter_ctrl posts.
                            string line_str = string.Format("{0}の練成に成功しました！", this.gatya_rare_str_tbl[this.twitter_req_mode - 1 + 2 + 1]);
                            this.drawString_sub(app, line_str, 480, text_y + KEY_DIR_16, 9);
                            this.drawString_sub(app, "結果をツイートすることで、貴重アイテムとの交換や", 480, text_y + 90, 9);
                            this.drawString_sub(app, "武器練成などに使える、神聖石が１０個もらえます！", 480, text_y + KEY_ALL_WORK_IDX, 9);
                        }
                        else
                        {
                            this.drawString_sub(app, "Congratulations!", 480, text_y, 9);
                            string line_str = string.Format("Won {0}!", this.e_gatya_rare_str_tbl[this.twitter_req_mode - 1 + 2 + 1]);
                            this.drawString_sub(app, line_str, 480, text_y + KEY_DIR_16, 9);
                            this.drawString_sub(app, "Get up to 10 Holy Stones a day with which to purchase", 480, text_y + 90, 9);
                            this.drawString_sub(app, "and win convenient items by tweeting about them!", 480, text_y + KEY_ALL_WORK_IDX, 9);
                        }
                    }
                    else if (this.twitter_req_mode >= 4 && this.twitter_req_mode <= 7)
                    {
                        if (gameSystem.japan)
                        {
                            this.drawString_sub(app, "おめでとうございます！", 480, text_y, 9);
                            string line_str = string.Format("受付嬢Ｈ８７に{0}ダメージを与えました！", dmg_str[this.twitter_req_mode - 4]);
                            this.drawString_sub(app, line_str, 480, text_y + KEY_DIR_16, 9);
                            this.drawString_sub(app, "結果をツイートすることで、一度だけ", 480, text_y + 90, 9);
                            this.drawString_sub(app, "貴重なアイテムとの交換や、武器練成などに使える", 480, text_y + KEY_ALL_WORK_IDX, 9);
                            // The amount comes from point_tbl for this mode and is formatted by
                            // get_str_large_num.
                            line_str = string.Format("神聖石が{0}個もらえます！", this.get_str_large_num(app, (int)point_tbl[this.twitter_req_mode - 4], 1));
                            this.drawString_sub(app, line_str, 480, text_y + 150, 9);
                        }
                        else
                        {
                            this.drawString_sub(app, "Congratulations!", 480, text_y, 9);
                            string line_str = string.Format("Dealt {0} damage to Maidame Curie!", e_dmg_str[this.twitter_req_mode - 4]);
                            this.drawString_sub(app, line_str, 480, text_y + KEY_DIR_16, 9);
                            this.drawString_sub(app, string.Format("Get {0} Holy Stones with which to purchase and", this.get_str_large_num(app, (int)point_tbl[this.twitter_req_mode - 4], 1)), 480, text_y + 90, 9);
                            this.drawString_sub(app, "win convenient items by tweeting about them!", 480, text_y + KEY_ALL_WORK_IDX, 9);
                            line_str = string.Format(" ", this.get_str_large_num(app, (int)point_tbl[this.twitter_req_mode - 4], 1));
                            this.drawString_sub(app, line_str, 480, text_y + 150, 9);
                        }
                    }
                    if (gameSystem.japan)
                    {
                        this.drawString_sub(app, "※ツイッター連携を使用しない場合、オプション画面で", 480, text_y + 180, 9);
                        this.drawString_sub(app, "設定を切り替えられます。", 480, text_y + 210, 9);
                    }
                    else
                    {
                        this.drawString_sub(app, "※Settings for Twitter can be changed in the Option menu", 480, text_y + 180, 9);
                        this.drawString_sub(app, "in the case it will not be used.", 480, text_y + 210, 9);
                    }
                    // Two option boxes side by side, 312 pixels apart. Box 0 is at x 170 with its
                    // label at 325, and box 1 is at x 482 with its label at 637.
                    for (int i = 0; i < 2; i++)
                    {
                        this.__setColor(app, 16777215);
                        int w = 1;
                        int frm = 1;
                        int a = 100;
                        // The selected box is highlighted only while sys_save[KEY_DIR_17] is
                        // nonzero. Otherwise both boxes are drawn alike.
                        if (i == this.twitter_sel_idx && app.sys_save[KEY_DIR_17] != 0)
                        {
                            frm |= 16384;
                            this.__setColor(app, 16776960);
                        }
                        this.draw_win_cur_area(app, 170 + i * 312, 426, 310, 70, frm, w, a, (long)(14 + i));
                        if (gameSystem.japan)
                        {
                            this.drawString_sub(app, sel_str[i], 325 + i * 312, 450, 9);
                        }
                        else
                        {
                            this.drawString_sub(app, e_sel_str[i], 325 + i * 312, 450, 9);
                        }
                    }
                    this.menu_ckpt_item_draw(app, 0, 872, 546, 2, 0, 8);
                    return;
                }
            default:
                return;
        }
    }
    /// <summary>
    /// Builds a tweet intent URL from the given lines and opens it with Application.OpenURL. Parts
    /// A and B give text=A%0aB, followed straight away by the escaped link for the current
    /// language.
    /// </summary>
    private void twitter_url_req(gameSystem.GameLib app, params string[] para)
    {
        string format = "https://twitter.com/intent/tweet?&text={0}";
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < para.Length; i++)
        {
            if (i > 0)
            {
                stringBuilder.Append("%0a");
            }
            // Each part is escaped on its own, so the %0a separators added between parts are not
            // escaped a second time.
            stringBuilder.Append(WWW.EscapeURL(para[i]));
        }
        // The link is appended after the last part with no separator. The message strings passed
        // in end with a space, which sets them apart from it.
        if (gameSystem.japan)
        {
            stringBuilder.Append(WWW.EscapeURL("http://priritec.jp/j/jg5aA"));
        }
        else
        {
            stringBuilder.Append(WWW.EscapeURL("http://priritec.jp/j/eg5aA"));
        }
        string url = string.Format(format, stringBuilder.ToString());
        Application.OpenURL(url);
    }
    /// <summary>
    /// Returns 1 when no share date is stored or the stored date is at least a day back, otherwise
    /// 0. A nonzero mode also stores today in sys_save and calls data_idx_save.
    /// </summary>
    private int daily_chk(gameSystem.GameLib app, int mode)
    {
        int ret = 0;
        DateTime now = DateTime.Now;
        int year = now.Year;
        int month = now.Month;
        int day = now.Day;
        // The year is a 2-byte value at 73, the month is at 75 and the day at 76. A stored year of
        // 0 means no date has been recorded.
        int save_year = this.bdat_get(app, app.sys_save, 73, 2);
        int save_month = (int)app.sys_save[75];
        int save_day = (int)app.sys_save[76];
        if (save_year != 0)
        {
            // The stored date is taken as midnight, so any time on the next calendar day counts as
            // a day later. Saved on the 3rd and checked on the 4th at 09:00 gives 1 day 9 hours,
            // so Days = 1 and the result is 1. A check later on the 3rd gives 0.
            DateTime t = new DateTime(save_year, save_month, save_day);
            if ((now - t).Days >= 1)
            {
                ret = 1;
            }
        }
        else
        {
            ret = 1;
        }
        if (ret != 0 && mode != 0)
        {
            // The year is masked to 16 bits to fit the 2-byte field.
            this.bdat_set(app, app.sys_save, 73, (short)(year & 65535), 2);
            app.sys_save[75] = (sbyte)month;
            app.sys_save[76] = (sbyte)day;
            this.data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
        }
        return ret;
    }
    /// <summary>
    /// Loads a map over many frames: after each heavy step it collects garbage, unloads unused
    /// assets and yields one frame. When coroutine_pha is 1, it first rebuilds cell sizes, images,
    /// enemy groups and sprite sets if the field or place changed. It then reads scripts, resets
    /// per-map state, loads the part, overlay, height, stop and warp tables and sets up the scroll
    /// views.
    /// </summary>
    public IEnumerator coroutine_map_res_read(gameSystem.GameLib app)
    {
        // Waits one frame at a time until every ad flag is clear. Nothing is loaded before then.
        if (this.admob_show_interstitial_flg != 0 || this.cb_show_interstitial_flg != 0 || this.map_ad_banner_show_flg != 0)
        {
            while (this.admob_show_interstitial_flg != 0 || this.cb_show_interstitial_flg != 0 || this.map_ad_banner_show_flg != 0)
            {
                yield return 0;
            }
        }

        // Collecting, waiting for finalizers and collecting again reclaims objects freed by
        // finalizers before Resources.UnloadUnusedAssets runs. The same sequence follows each
        // later step.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;
        if (this.coroutine_pha == 1)
        {
            // The field is scr_hensu[299] and the place is scr_hensu[300]. This block runs only
            // when either differs from fldNum or plaNum, which hold the last values loaded.
            if ((int)app.fldNum != app.scr_hensu[299] || (int)app.plaNum != app.scr_hensu[300])
            {
                this.requestDownloadRewardBasedVideo(app, app.scr_hensu[299]);
                if (app.scr_hensu[299] <= 2)
                {
                    // (size + 59) / 60 rounds up to whole 60-pixel cells: a width of 960 gives 16
                    // cells and 1000 gives 17. The two branches differ only in the mini map size.
                    app.map_put_size_x = (short)((this.screen_width + 59) / 60);
                    app.map_put_size_y = (short)((this.screen_height + 59) / 60);
                    app.map_cel_size = 60;
                    app.map_cel_line_x = (short)((this.screen_width + 59) / 60);
                    app.mini_map_put_size_x = KEY_DIR_10;
                    app.mini_map_put_size_y = KEY_DIR_10;
                }
                else
                {
                    app.map_put_size_x = (short)((this.screen_width + 59) / 60);
                    app.map_put_size_y = (short)((this.screen_height + 59) / 60);
                    app.map_cel_size = 60;
                    app.map_cel_line_x = (short)((this.screen_width + 59) / 60);
                    app.mini_map_put_size_x = KEY_DIR_SHARP;
                    app.mini_map_put_size_y = KEY_DIR_SHARP;
                }
                this.mov_yuka_chk_init(app);
                app.enco_chk_flg = 0;
                this.gctrl_map_png_set(app, app.scr_hensu[299], app.scr_hensu[300]);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                Resources.UnloadUnusedAssets();
                yield return 0;
                this.map_emy_tbl_get(app, app.scr_hensu[299], app.scr_hensu[300]);
                // Storing the loaded field and place lets a later run with the same map skip this
                // block.
                app.fldNum = (sbyte)app.scr_hensu[299];
                app.plaNum = (sbyte)app.scr_hensu[300];
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                Resources.UnloadUnusedAssets();
                yield return 0;
                if (app.scr_hensu[299] <= 2)
                {
                    this.char_font_set(app, KEY_DIR_18);
                }
                else
                {
                    this.char_font_set(app, USER_KEY_BUTTON_MAX);
                }
                app.map_op_del_flg = false;
            }
            else if (app.map_op_del_flg)
            {
                // With the map unchanged, map_op_del_flg only restores the font set and restarts
                // the snow through btl_snow_restart.
                if (app.scr_hensu[299] <= 2)
                {
                    this.char_font_set(app, KEY_DIR_18);
                }
                else
                {
                    this.char_font_set(app, USER_KEY_BUTTON_MAX);
                }
                app.map_op_del_flg = false;
                this.btl_snow_restart(app);
            }
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Resources.UnloadUnusedAssets();
            yield return 0;
            this.image_ptn_set_name_png(app, "set", 0, null, -1, 2, KEY_ALL_WORK_IDX);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Resources.UnloadUnusedAssets();
            yield return 0;
            this.image_ptn_set_name_png(app, "set1", KEY_DIR_SC_UP, null, -1, KEY_DIR_6, KEY_ALL_WORK_IDX);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Resources.UnloadUnusedAssets();
            yield return 0;
            this.map_chr_img_set2(app, app.scr_hensu[299]);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Resources.UnloadUnusedAssets();
            yield return 0;
        }
        // From here on the load counts as past the image stage, whatever phase it started in.
        this.coroutine_pha = 2;
        // Four places per field, so field 3, place 1 gives map number 13.
        app.mapNum = app.scr_hensu[299] * 4 + app.scr_hensu[300];
        this.gctrl_gchr_init(app);
        this.gchr_init(app);
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;
        // The common script file 000 is read first. The map's file, numbered field + 1, is
        // appended after it at offset scr_len. Field 0, for example, appends "mstr_001" ("emstr_001"
        // outside Japan). scr_init receives the combined length.
        string scr_name = string.Format(gameSystem.japan ? "mstr_{0:D3}" : "emstr_{0:D3}", 0);
        int scr_len = this.file_read(scr_name, app.scr_data, 0, app.scr_data.Length);
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;
        scr_name = string.Format(gameSystem.japan ? "mstr_{0:D3}" : "emstr_{0:D3}", (app.scr_hensu[299] + 1));
        // scr_len becomes the combined length both file_read calls return, and scr_init gets that
        // total.
        scr_len += this.file_read(scr_name, app.scr_data, scr_len, app.scr_data.Length);
        this.scr_init(app, 0, scr_len);
        app.scr_hensu[0] = 3;
        this.effect_work_init();
        app.air_ship_ofy = 0;
        app.air_ship_addy = 0;
        // The airship offset and related flags are set only when scr_flg[62] is nonzero and the
        // field is 2 or less. Clearing scr_flg[62] keeps this from running again.
        if (app.scr_flg[62] != 0 && app.scr_hensu[299] <= 2)
        {
            app.air_ship_ofy = KEY_DIR_4;
            app.scr_flg[62] = 0;
            app.scr_flg[KEY_DIR_23] = (sbyte)this.airship_typ_get(app);
            app.scr_flg[58] = 0;
            if (app.scr_flg[KEY_DIR_ANA_ALL4] == 3)
            {
                this.efe_set(app, 11, 4, 480, 320, 0);
                app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
            }
        }
        // On a continue the offset comes from the stored airship type: types 2 and 5 get
        // KEY_DIR_4.
        if (app.continue_flg != 0)
        {
            if ((int)app.scr_flg[KEY_DIR_23] == 2 || (int)app.scr_flg[KEY_DIR_23] == 5)
            {
                app.air_ship_ofy = KEY_DIR_4;
            }
            if (app.scr_flg[60] != 0)
            {
                app.map_name_cancel = 1;
            }
        }
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;
        // A fresh entry clears the scr_hensu slots from 100 up to 100 + KEY_DIR_6 - 1, keeping the
        // first two when niku_reset_cancel_flg is set. A continue with scr_hensu[1106] from 0 to
        // 3, and scr_hensu[310] and scr_hensu[1094] both 0, sets scr_hensu[310] to srnd % 4 + 1.
        if (app.continue_flg == 0)
        {
            for (int i = 0; i < KEY_DIR_6; i++)
            {
                if (app.niku_reset_cancel_flg != 0 && i < 2)
                {
                    continue;
                }
                app.scr_hensu[100 + i] = 0;
            }
            app.encounter_init_flg = 1;
            app.scr_hensu[763] = 0;
            this.sp_chr_init(app);
        }
        else if (app.scr_hensu[310] == 0 && app.scr_hensu[1094] == 0 && app.scr_hensu[1106] >= 0 && app.scr_hensu[1106] + 1 < 5)
        {
            app.scr_hensu[310] = (short)(this.srnd(app) % 4 + 1);
        }
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;
        app.scr_hensu[261] = 0;
        app.mnuFlg = 0;
        app.selMnu = 0;
        app.map_rewrite_flg = 1;
        app.joy_wait = 8L;
        app.map_effect_mode = 0;
        app.null_parts_map_num = app.scr_hensu[299];
        // The place number is masked with KEY_DIR_1 before the tables are read, while mapNum above
        // uses the unmasked value.
        int pla_no = app.scr_hensu[300];
        app.OldmapNum = app.mapNum;
        pla_no &= KEY_DIR_1;
        this.gctrl_map_ptn_tbl_get(app, app.scr_hensu[299], pla_no);
        this.map_ex_ptn_tbl_get(app, app.scr_hensu[299], pla_no);
        // The scroll limits cover the whole map in 60-pixel cells, so a 40 by 30 map gives 2400 by
        // 1800.
        app.scr_min_x = (app.scr_min_y = 0);
        app.scr_max_x = (int)(app.map_size_x * 60);
        app.scr_max_y = (int)(app.map_size_y * 60);
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;
        // scr_hensu[290] at 0 uses one full-screen view. Otherwise two half-width views sit side
        // by side, each with (columns + 1) / 2 columns: 16 columns give 8 per view and 17 give 9.
        if (app.scr_hensu[290] == 0)
        {
            this.gctrl_v2_scr_data_set(app, 0, app.scr_hensu[4001], 0, 0, (short)((this.screen_width + 59) / 60), (short)((this.screen_height + 59) / 60), this.screen_width, this.screen_height);
            this.gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
        }
        else
        {
            this.v2_scr_cnt_set(app, 1);
            this.gctrl_v2_scr_data_set(app, 0, 0, 0, 0, (int)(((int)((this.screen_width + 59) / 60) + 1) / 2), (short)((this.screen_height + 59) / 60), this.screen_width / 2, this.screen_height);
            this.gctrl_v2_scr_stop_set(app, 0, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
            this.gctrl_v2_scr_data_set(app, 1, 1, this.screen_width / 2, 0, (int)(((int)((this.screen_width + 59) / 60) + 1) / 2), (short)((this.screen_height + 59) / 60), this.screen_width / 2, this.screen_height);
            this.gctrl_v2_scr_stop_set(app, 1, app.scr_min_x, app.scr_min_y, app.scr_max_x, app.scr_max_y);
        }
        this.gctrl_v2_scr_push(app, 0);
        this.gctrl_map_height_get(app, app.scr_hensu[299], pla_no);
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;
        this.gctrl_map_stop_get(app, app.scr_hensu[299], pla_no);
        this.gctrl_map_worp_get(app, app.scr_hensu[299], pla_no);
        app.map_scroll_hosei_flg = 1;
        // scr_flg[60] is mapped into scr_flg[59]: 0 gives 0, 1 gives 1 and any other value gives
        // 3. scr_flg[60] is then cleared.
        if (app.scr_flg[60] == 0)
        {
            app.scr_flg[59] = 0;
        }
        else
        {
            if (app.scr_flg[60] == 1)
            {
                app.scr_flg[59] = 1;
            }
            else
            {
                app.scr_flg[59] = 3;
            }
            app.scr_flg[60] = 0;
        }
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return 0;
        app.scr_btl_field = -1;
        this.map_name_chk(app, (int)app.scr_hensu[260]);
        if (app.scr_flg[KEY_DIR_ANA_ALL4] >= 2)
        {
            this.efe_set(app, 11, 4, 480, 320, 0);
            app.scr_flg[KEY_DIR_ANA_ALL4] = 0;
        }
        // scr_hensu[268] is cleared unless this map's first escape entry is 9999.
        if (this.map_escape_tbl[(int)app.scr_hensu[260]][0] != 9999)
        {
            app.scr_hensu[268] = 0;
        }
        app.niku_reset_cancel_flg = 0;
        this.btl_wait_jyoken_reset(app);
        this.btl_eve_work_init(app);
        this.cock_half_wait_init(app);
        this.map_top_obj_init(app);
        // Reset before the last cleanup, so the next call skips the image stage unless
        // coroutine_pha is set to 1 again.
        this.coroutine_pha = 0;
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.Collect();
        Resources.UnloadUnusedAssets();
        // Negative values in scr_hensu[1094] and scr_hensu[1096] are clamped to 0 on the way out.
        if (app.scr_hensu[1094] < 0)
        {
            app.scr_hensu[1094] = 0;
        }
        if (app.scr_hensu[1096] < 0)
        {
            app.scr_hensu[1096] = 0;
        }
        yield break;
    }
    /// <summary>
    /// Downloads the data_download_tbl entry at data_download_idx into sdcard_path or mem_path, as
    /// storage_mode selects. It fetches the entry's _hs.bin file under a fixed 10-second deadline,
    /// then the main file with progress shown, and stops at the first failure. Entries whose
    /// sub_download_file_tbl value is above 1 use names that start with X and a two-digit sub table
    /// value. When such an entry's sub index is 0, its plain _hs.bin file is fetched first with no
    /// deadline.
    /// </summary>
    public IEnumerator coroutine_data_download(gameSystem.GameLib app)
    {
        string url = "https://android.priritec-mobile.com/apk_files/AD01080000/";
        bool time_out_flg = false;
        string save_dir;
        if (this.storage_mode == 1)
        {
            save_dir = this.sdcard_path;
        }
        else
        {
            save_dir = this.mem_path;
        }
        string path = save_dir;
        string url_path;
        string local_path;
        if (this.sub_download_file_tbl[(int)this.data_download_tbl[this.data_download_idx]] <= 1)
        {
            // Names are the prefix plus a two-digit entry number. With dl_fname "ab" and entry 7,
            // the server name is "ab07_hs.bin" and the local name "data07_hs.bin".
            url_path = string.Format("{0}{1, 2:d2}_hs.bin", this.dl_fname, (int)this.data_download_tbl[this.data_download_idx]);
            local_path = string.Format("{0}{1, 2:d2}_hs.bin", "data", (int)this.data_download_tbl[this.data_download_idx]);
        }
        else
        {
            if ((int)this.data_download_sub_idx[(int)this.data_download_tbl[this.data_download_idx]] == 0)
            {
                url_path = string.Format("{0}{1, 2:d2}_hs.bin", this.dl_fname, (int)this.data_download_tbl[this.data_download_idx]);
                local_path = string.Format("{0}{1, 2:d2}_hs.bin", "data", (int)this.data_download_tbl[this.data_download_idx]);
                // This request has no deadline. yield return waits until it finishes.
                WWW www = new WWW(url + url_path);
                yield return www;
                if (www.error == null)
                {
                    this.down_file_write(path + local_path, www.bytes);
                }
                else
                {
                    this.data_download_end_flg = 2;
                }
                www.Dispose();
                www = null;
                // down_file_write leaves the flag at 1 only on success. Any other value ends the
                // coroutine with the flag as it is.
                if (this.data_download_end_flg != 1)
                {
                    yield break;
                }
                // Cleared so the next write's result is read fresh.
                this.data_download_end_flg = 0;
            }
            // The sub table value comes first: sub value 3, prefix "ab" and entry 7 give
            // "X03ab07_hs.bin".
            url_path = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", new object[]
            {
            this.data_download_sub_tbl[(int)this.data_download_tbl[this.data_download_idx], (int)this.data_download_sub_idx[(int)this.data_download_tbl[this.data_download_idx]]],
            this.dl_fname,
            this.data_download_tbl[this.data_download_idx],
            this.dl_fname,
            this.data_download_tbl[this.data_download_idx]
            });
            local_path = string.Format("X{0, 2:d2}{1}{2, 2:d2}_hs.bin", new object[]
            {
            this.data_download_sub_tbl[(int)this.data_download_tbl[this.data_download_idx], (int)this.data_download_sub_idx[(int)this.data_download_tbl[this.data_download_idx]]],
            "data",
            this.data_download_tbl[this.data_download_idx],
            "data",
            this.data_download_tbl[this.data_download_idx]
            });
        }
        // The first file must finish within 10 seconds of the request. The loop checks the
        // deadline once per frame.
        this.www_load_size = 0L;
        this.photon_www_time_out = DateTime.Now;
        this.photon_www_time_out = this.photon_www_time_out.AddSeconds(10.0);
        WWW www2 = new WWW(url + url_path);
        while (!www2.isDone && !time_out_flg)
        {
            if (DateTime.Compare(this.photon_www_time_out, DateTime.Now) < 0)
            {
                time_out_flg = true;
            }
            yield return 0;
        }
        if (www2.error == null && !time_out_flg)
        {
            this.down_file_write(path + local_path, www2.bytes);
            // A flag of 1 means the first file was written. Any other value here is a write
            // failure and is reported as 3.
            if (this.data_download_end_flg == 1)
            {
                this.data_download_end_flg = 0;
                if (this.sub_download_file_tbl[(int)this.data_download_tbl[this.data_download_idx]] > 1)
                {
                    // The main file drops the _hs part. A split entry gives "X03ab07.bin"; any
                    // other entry gives "ab07." followed by its extension from
                    // download_file_ext_tbl.
                    url_path = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", this.data_download_sub_tbl[(int)this.data_download_tbl[this.data_download_idx], (int)this.data_download_sub_idx[(int)this.data_download_tbl[this.data_download_idx]]], this.dl_fname, this.data_download_tbl[this.data_download_idx]);
                    local_path = string.Format("X{0, 2:d2}{1}{2, 2:d2}.bin", this.data_download_sub_tbl[(int)this.data_download_tbl[this.data_download_idx], (int)this.data_download_sub_idx[(int)this.data_download_tbl[this.data_download_idx]]], "data", this.data_download_tbl[this.data_download_idx]);
                }
                else
                {
                    url_path = string.Format("{0}{1, 2:d2}.{2}", this.dl_fname, (int)this.data_download_tbl[this.data_download_idx], this.download_file_ext_tbl[(int)this.data_download_tbl[this.data_download_idx]]);
                    local_path = string.Format("{0}{1, 2:d2}.{2}", "data", (int)this.data_download_tbl[this.data_download_idx], this.download_file_ext_tbl[(int)this.data_download_tbl[this.data_download_idx]]);
                }
                // The second request starts with a 10-second deadline. Each time bytesDownloaded
                // changes, the deadline moves to one second after that moment.
                this.www_load_size = 0L;
                this.photon_www_time_out = DateTime.Now;
                this.photon_www_time_out = this.photon_www_time_out.AddSeconds(10.0);
                www2 = new WWW(url + url_path);
                while (!www2.isDone && !time_out_flg)
                {
                    if (www2.error == null)
                    {
                        // Progress and the deadline checks run only while the request reports no
                        // error.
                        this.data_download_progress_add = (short)(www2.progress * 100);
                        if (DateTime.Compare(this.photon_www_time_out, DateTime.Now) < 0)
                        {
                            time_out_flg = true;
                        }
                        if (www2.bytesDownloaded != this.www_load_size)
                        {
                            this.www_load_size = www2.bytesDownloaded;
                            this.photon_www_time_out = DateTime.Now;
                            this.photon_www_time_out = this.photon_www_time_out.AddSeconds(1.0);
                        }
                        if ((double)this.data_download_progress_keep != www2.progress)
                        {
                            this.data_download_progress_keep = (float)www2.progress;
                            this.data_download_progress_time_out = 0;
                        }
                    }
                    yield return 0;
                }
                if (!time_out_flg && www2.error == null)
                {
                    this.data_download_progress_add = (short)(www2.progress * 100);
                }
                if (www2.error == null && !time_out_flg)
                {
                    this.data_download_progress_add = 100;
                    // One frame passes with progress at 100 before the file is written.
                    yield return 0;
                    // This write sets the final flag: 1 on success, 3 if writing fails.
                    this.down_file_write(path + local_path, www2.bytes);
                }
                else
                {
                    // On a network error or time-out the flag becomes 2 and all progress fields
                    // are cleared.
                    this.data_download_end_flg = 2;
                    this.data_download_progress_add = 0;
                    this.data_download_progress_time_out = 0;
                    this.data_download_progress_keep = 0f;
                }
            }
            else
            {
                this.data_download_end_flg = 3;
                this.data_download_progress_add = 0;
                this.data_download_progress_time_out = 0;
                this.data_download_progress_keep = 0f;
            }
        }
        else
        {
            this.data_download_end_flg = 2;
            this.data_download_progress_add = 0;
            this.data_download_progress_time_out = 0;
            this.data_download_progress_keep = 0f;
        }
        www2.Dispose();
        www2 = null;
        yield break;
    }
    /// <summary>
    /// Fetches the _hs.bin file numbered by data_download_idx itself rather than through
    /// data_download_tbl. It passes the file to ver_file_write only when its length equals
    /// KEY_DIR_2. A request whose progress stays unchanged for 300 frames counts as timed out.
    /// </summary>
    public IEnumerator coroutine_data_chk(gameSystem.GameLib app)
    {
        string url = "https://android.priritec-mobile.com/apk_files/AD01080000/";
        string url_path = string.Format("{0}{1, 2:d2}_hs.bin", this.dl_fname, this.data_download_idx);
        string local_path = string.Format("{0}{1, 2:d2}_hs.bin", "data", this.data_download_idx);
        bool time_out_flg = false;
        WWW www = new WWW(url + url_path);
        while (!www.isDone && !time_out_flg)
        {
            if (www.error == null)
            {
                this.data_download_progress_add = (short)(www.progress * 100);
                if ((double)this.data_download_progress_keep != www.progress)
                {
                    this.data_download_progress_keep = (float)www.progress;
                    this.data_download_progress_time_out = 0;
                }
                else
                {
                    // Counts frames with unchanged progress. At 300 the loop stops and the request
                    // is treated as failed.
                    this.data_download_progress_time_out++;
                    if (this.data_download_progress_time_out >= 300)
                    {
                        time_out_flg = true;
                    }
                }
            }
            yield return 0;
        }
        if (!time_out_flg)
        {
            if (www.error == null)
            {
                this.data_download_progress_add = (short)(www.progress * 100);
            }
            // Yields the finished request once more before its result is read.
            yield return www;
        }
        if (www.error == null && !time_out_flg)
        {
            this.data_download_progress_add = 100;
            yield return 0;
            string save_dir;
            if (this.storage_mode == 1)
            {
                save_dir = this.sdcard_path;
            }
            else
            {
                save_dir = this.mem_path;
            }
            string path = save_dir;
            // Any other length, including an empty reply, is handled like a network failure and
            // sets flag 2.
            if (www.bytes.Length == KEY_DIR_2)
            {
                this.ver_file_write(path + local_path, www.bytes);
            }
            else
            {
                this.data_download_end_flg = 2;
                this.data_download_progress_add = 0;
                this.data_download_progress_time_out = 0;
                this.data_download_progress_keep = 0f;
            }
        }
        else
        {
            this.data_download_end_flg = 2;
            this.data_download_progress_add = 0;
            this.data_download_progress_time_out = 0;
            this.data_download_progress_keep = 0f;
        }
        www.Dispose();
        www = null;
        yield break;
    }
    /// <summary>
    /// Writes the whole byte array to path and reports the result in data_download_end_flg: 1 on
    /// success, 3 if WriteAllBytes throws for any reason.
    /// </summary>
    private void down_file_write(string path, byte[] data)
    {
        try
        {
            System.IO.File.WriteAllBytes(path, data);
            this.data_download_end_flg = 1;
        }
        catch (Exception)
        {
            this.data_download_end_flg = 3;
        }
        return;
    }
}
