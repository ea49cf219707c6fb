/*
 * Turns gamepad input into the game's key bit words each frame and moves a grid cursor over the
 * on-screen buttons. icade_key_ctrl first rebuilds the grid from the sys_button_key rectangles
 * with check_dim_key_get, then runs dim_key_move_ctrl. That method reads the analog stick or
 * direction buttons, maps physical buttons through the icade_joy_tbl rows chosen by
 * icade_joy_data_work_set, and ORs the result into gameLibWork's joy, joyAdd and trigger words.
 * Cursor steps go through dim_key_csr_move, and a confirm on the cursor is replayed as a
 * coordinate press through sys_key_chk. Request flags raised by sys_key_req_num_tag and
 * icase_joy_act_req_set are cleared at the end of every dim_key_move_ctrl, so they must be raised
 * again before each call.
 */
using System.Runtime.CompilerServices;

using UnityEngine;

public partial class gameSystem
{
    // ボタンごとのキー (行0～3:方向 上右下左、行4～10:sys_save[102]～[108]の機能)。-2:戻る -3:メニュー
    long[][] icade_joy_tbl = {
        new long[]{ 1L }, new long[]{ 64L }, new long[]{ 8L }, new long[]{ 128L },
        new long[]{ _KEY_DIR_SELECT },      // 102 決定
        new long[]{ -2L },                  // 103 戻る
        new long[]{ -3L },                  // 104 メニュー
        new long[]{ 1L << 9 },              // 105 要求時 (キー9)
        new long[]{ _KEY_DIR_2 },           // 106 要求時
        new long[]{ 0L },                   // 107
        new long[]{ _KEY_DIR_1 },           // 108 要求時
    };

    // ゲームパッド・ディムキー
    public const int SYS_KEY_BUTTON_MOVE_END = 1024;
    /// <summary>
    /// Cursor key state. A value of 1 is a pending press: dim_key_move_ctrl delivers it and moves
    /// it to 2. A value of 3 is dropped back to 0 at the end of the frame. Setting it to 0 earlier
    /// in the frame keeps the trigger block from running for the press.
    /// </summary>
    int sys_key_flg;
    int sys_key_wait;
    /// <summary>
    /// Frames since the last trigger. It is reset to 0 on a trigger and incremented once per frame.
    /// The auto-repeat in dim_key_move_ctrl fires at 0 and then whenever it reaches 8.
    /// </summary>
    int sys_move_key_timer;
    /// <summary>
    /// -1 means no request; sys_key_req_num_tag stores the latest requested number here.
    /// </summary>
    int sys_key_req_num = -1;
    int sys_key_req_tag;
    /// <summary>
    /// Bit set built from 1 &lt;&lt; tag by sys_key_req_num_tag and cleared each frame. Bits
    /// 8192/16384/32768/65536 block the right/left/down/up direction bits from raw input. Those
    /// directions then reach the game only as a page-over when the cursor wraps past a grid edge.
    /// </summary>
    int tag_typ_flg;
    /// <summary>
    /// Non-zero while tag 1 was requested this frame; it enables grid-cursor confirm and selection
    /// updates.
    /// </summary>
    int dim_key_flg;
    /// <summary>
    /// Frames during which back and menu events are swallowed; it is set to 2 each time one of them
    /// fires.
    /// </summary>
    int menu_ok_wait;
    int not_game_pad_time;
    int sys_menu_csr_add_x;
    int sys_menu_csr_add_y;
    int sys_menu_csr_add_x_old;
    int sys_menu_csr_add_y_old;
    int sys_menu_csr_select_idx;
    int check_dim_key_csr_x;
    int check_dim_key_csr_y;
    /// <summary>
    /// Button number to put the cursor back on after the grid is rebuilt; -1 means no pending
    /// restore.
    /// </summary>
    int check_dim_key_csr_num = -1;
    /// <summary>
    /// Frames to wait before the restore. A negative value waits until the grid has at least one
    /// cell.
    /// </summary>
    int check_dim_key_csr_num_chg_wait;
    int check_key_dim_x;
    int check_key_dim_y;
    int check_key_dim_x_max;
    int check_key_dim_y_max;
    int check_key_dim_sx;
    int check_key_dim_sy;
    /// <summary>
    /// Bucket coordinates (pixel / 4) of the last button placed in the grid; used to detect the
    /// start of a new row.
    /// </summary>
    int check_key_dim_min_x = 9999;
    int check_key_dim_min_y = 9999;
    int check_key_dim_min_idx = -1;
    /// <summary>
    /// Physical button behind the current confirm or trigger; 0-3 are directions, and values from 4
    /// up are mapped buttons.
    /// </summary>
    int icade_btn_num = -1;
    /// <summary>
    /// Set to 99999 while any bit is output in a frame. Outputs from sys_key_chk and the confirm
    /// path are sent only while it is positive.
    /// </summary>
    int icade_btn_on_cnt;
    int icade_cur_loop_typ;
    int icade_cur_snd_ok = 1;
    int icade_not_flip_flg;
    int icade_page_over;
    int icade_page_over_x;
    int icade_page_over_y;
    int ios_save_scut_flg;
    int ios_btag_scut_flg;
    int zoom_up_flg;
    int zoom_down_flg;
    long zoom_up_down_flg_old;
    bool code_escape_on;
    bool code_menu_on;
    bool l_code_escape_on;
    long icade_joy_mem;
    long real_ana_key;
    long real_ana_key_old;
    long real_ana_key_trg;
    long global_joy;
    long global_trg;
    long new_gpad_key;
    long old_gpad_key;
    long reset_gpad_key;
    long st_select_key;
    long trb_button_ret;
    long map_trb_button_ret;
    long battle_auto_wait;
    long battle_auto_trg;
    long battle_semi_auto_trg;
    long battle_waza_trg;
    long battle_auto_cancel;
    sbyte[] icade_joy_act = new sbyte[KEY_DIR_SC_UP];        // ボタン0～11の実行要求 (type+1)
    sbyte[] icade_joy_act_chk = new sbyte[KEY_DIR_SC_UP];    // 1:要求時のみ有効
    sbyte[] icade_joy_data_idx = new sbyte[KEY_DIR_SC_UP];   // icade_joy_tblの行

    /// <summary>
    /// Per-frame input step. It reads the stick or buttons, turns them into direction bits, handles
    /// confirm and release of the grid cursor, fires triggers, back and menu, then writes held
    /// bits, repeats cursor moves and clears the per-frame flags. The order matters:
    /// icade_joy_data_get resets code_escape_on and code_menu_on on every call. Those flags must
    /// therefore be tested right after the trigger block's call and before the held-bit call
    /// further down.
    /// </summary>
    private void dim_key_move_ctrl()
    {
        if (this.menu_ok_wait > 0)
        {
            this.menu_ok_wait--;
        }
        if (sys_key_clr_time > 0)
        {
            sys_key_clr_time--;
        }
        this.l_code_escape_on = false;
        bool escflg = false;
        this.code_escape_on = false;
        this.code_menu_on = false;
        int zoom_on = 0;
        int selectHeld = 0;
        gameSystem.GameLib gameLibWork = this.gameLibWork;
        this.real_ana_key_old = this.real_ana_key;
        this.real_ana_key = 0L;
        int dim_flg = this.dim_key_flg;
        this.trb_button_ret = 0L;
        this.map_trb_button_ret = 0L;
        this.icade_opt_chg_btn = -1;
        this.icade_page_over = 0;
        this.icade_joy_mem = 0L;
        int ana_on = 0;
        int num4 = 0;
        // With kakin_save_flg set, the stick is not read at all; only the button path below runs.
        if (gameLibWork.kakin_save_flg != 0)
        {
            num4 = 1;
        }
        int num5 = 0;
        int abs_y = num5;
        int ana_y = num5;
        int abs_x = num5;
        int ana_x = num5;
        float ana_fx = 0f;
        float ana_fy = 0f;
        if (num4 == 0 && ana_fx == 0f && ana_fy == 0f)
        {
            // Stick axes are scaled to -1000..1000 integers. A value of 0.35 becomes 350.
            ana_fx = this.get_ana_key_x() * 1000f;
            ana_fy = this.get_ana_key_y() * 1000f;
            // While not_game_pad_time is positive, stick input is ignored.
            if (this.not_game_pad_time > 0)
            {
                ana_fx = 0f;
                ana_fy = 0f;
            }
            ana_x = (abs_x = (int)ana_fx);
            ana_y = (abs_y = (int)ana_fy);
            if (abs_x < 0)
            {
                abs_x *= -1;
            }
            if (abs_y < 0)
            {
                abs_y *= -1;
            }
            // Dead zone: both axes under 100 (10% of full travel) count as centred.
            if (abs_x < 100 && abs_y < 100)
            {
                ana_fx = (ana_fy = 0f);
            }
        }
        if (ana_fx != 0f || ana_fy != 0f)
        {
            if (abs_x >= 100 || abs_y >= 100)
            {
                ana_on = 1;
                // Both axes are shifted into 0..200 around the centre (100,100). For example, x =
                // 1000 gives (1000 + 1000) / 10 = 200. The returned angle is in 4096 steps per
                // turn.
                int deg = this.search_deg4096(100, 100, (ana_x + 1000) / 10, (ana_y + 1000) / 10);
                deg = 4096 - deg;
                deg += SYS_KEY_BUTTON_OFF;
                // The eight sectors cover the full turn: 4 × 607 + 4 × 417 = 4096. The axis
                // sectors are wider, so a slightly off-axis push still gives a single direction.
                int diag_w = 417;
                int axis_w = 607;
                // Brings the angle into 0..4095 after the reversal and offset, so each sector test
                // below sees an in-range value.
                while (deg < 0)
                {
                    deg += 4096;
                }
                while (deg >= 4096)
                {
                    deg -= 4096;
                }
                // Sectors in order: right, right+down (72), down, down+left (136), left, left+up
                // (129), up, up+right (65). For example, deg 700 lies in 607..1023 and gives 72.
                if (deg < axis_w)
                {
                    this.real_ana_key |= 64L;
                }
                else if (deg < axis_w + diag_w)
                {
                    this.real_ana_key |= 72L;
                }
                else if (deg < axis_w + diag_w + axis_w)
                {
                    this.real_ana_key |= 8L;
                }
                else if (deg < axis_w + diag_w + axis_w + diag_w)
                {
                    this.real_ana_key |= 136L;
                }
                else if (deg < axis_w + diag_w + axis_w + diag_w + axis_w)
                {
                    this.real_ana_key |= 128L;
                }
                else if (deg < axis_w + diag_w + axis_w + diag_w + axis_w + diag_w)
                {
                    this.real_ana_key |= 129L;
                }
                else if (deg < axis_w + diag_w + axis_w + diag_w + axis_w + diag_w + axis_w)
                {
                    this.real_ana_key |= 1L;
                }
                else
                {
                    this.real_ana_key |= 65L;
                }
            }
        }
        // Digital buttons 0-3 are read only when the stick is not in use. They give up, down,
        // right and left; button 4 is the select key, handled at the end of the method.
        if (ana_on == 0)
        {
            if (Input_GetButton(0) || Input_GetButtonDown(0))
            {
                this.real_ana_key |= 1L;
            }
            if (Input_GetButton(1) || Input_GetButtonDown(1))
            {
                this.real_ana_key |= 8L;
            }
            if (Input_GetButton(2) || Input_GetButtonDown(2))
            {
                this.real_ana_key |= 64L;
            }
            if (Input_GetButton(3) || Input_GetButtonDown(3))
            {
                this.real_ana_key |= 128L;
            }
            if (Input_GetButton(4))
            {
                selectHeld = 1;
            }
        }
        // Trigger bits are the ones pressed this frame but not last frame; the chk_ copies publish
        // the three words to other code.
        this.real_ana_key_trg = (this.real_ana_key & ~this.real_ana_key_old);
        this.chk_real_ana_key_trg = this.real_ana_key_trg;
        this.chk_real_ana_key = this.real_ana_key;
        this.chk_real_ana_key_old = this.real_ana_key_old;
        if (this.battle_auto_wait > 0L)
        {
            this.battle_auto_wait -= 1L;
        }
        if (this.battle_auto_trg > 0L)
        {
            this.battle_auto_trg -= 1L;
        }
        if (this.battle_semi_auto_trg > 0L)
        {
            this.battle_semi_auto_trg -= 1L;
        }
        if (this.battle_waza_trg > 0L)
        {
            this.battle_waza_trg -= 1L;
        }
        if (this.battle_auto_cancel > 0L)
        {
            this.battle_auto_cancel -= 1L;
        }
        // With tag bit 4096 and a non-direction button pressed, a cursor on a button whose tag
        // column holds KEY_DIR_SC_UP does not press it. Instead the button number and physical
        // button are recorded in icade_opt_chg_num/btn. sys_key_flg is cleared so the trigger
        // block below does not also deliver the press.
        if ((this.tag_typ_flg & 4096) != 0 && this.sys_key_flg == 1 && this.icade_btn_num >= 4)
        {
            int btn_idx = (int)this.check_key_dim_tbl[this.check_dim_key_csr_x][this.check_dim_key_csr_y];
            if (btn_idx != -1)
            {
                int btn_tag = (int)this.sys_button_key[btn_idx, KEY_DIR_SC_DN];
                if (btn_tag == KEY_DIR_SC_UP)
                {
                    int btn_num = (int)this.sys_button_key[btn_idx, KEY_DIR_SC_UP];
                    this.icade_opt_chg_num = btn_num;
                    this.icade_opt_chg_btn = this.icade_btn_num;
                    this.sys_key_flg = 0;
                }
            }
        }
        // Confirm request: the state advances to 2 so the confirm is handled once.
        // sys_key_clr_time is set to 2 on this path.
        if (this.sys_menu_csr_select == 1)
        {
            sys_key_clr_time = 2;
            this.sys_key_flg = 0;
            this.sys_menu_csr_select = 2;
            // dim_flg is dim_key_flg as it was at the start of this frame. When set, the confirm
            // presses the grid button under the cursor. When clear, it goes through the icade
            // button mapping.
            if (dim_flg != 0)
            {
                int btn_idx = (int)this.check_key_dim_tbl[this.check_dim_key_csr_x][this.check_dim_key_csr_y];
                this.sys_menu_csr_select_idx = btn_idx;
                this.sys_key_chk((int)this.sys_button_key[btn_idx, 0], (int)this.sys_button_key[btn_idx, 1], 1);
            }
            else
            {
                // Icade path: the mapped bits count as a trigger only once icade_btn_on_cnt is
                // positive. They are always recorded in icade_joy_mem, which arms that counter at
                // the end of the frame.
                long btn_bits = this.icade_joy_data_get(this.icade_btn_num);
                if (this.icade_btn_on_cnt > 0)
                {
                    this.gameLibWork.joyTrg |= btn_bits;
                    this.gameLibWork.joyNowTrg |= btn_bits;
                }
                this.icade_joy_mem |= btn_bits;
            }
            // Clears the cursor delta so the confirm does not also move the cursor.
            this.sys_menu_csr_add_x = (this.sys_menu_csr_add_y = 0);
        }
        else if (this.sys_menu_csr_select < 0)
        {
            this.sys_key_flg = 0;
            this.sys_menu_csr_select = 0;
            if (dim_flg != 0)
            {
                this.sys_key_chk((int)this.sys_button_key[this.sys_menu_csr_select_idx, 0], (int)this.sys_button_key[this.sys_menu_csr_select_idx, 1], 2);
            }
            this.sys_menu_csr_add_x = (this.sys_menu_csr_add_y = 0);
        }
        this.reset_gpad_key = 0L;
        this.old_gpad_key = this.new_gpad_key;
        this.ios_save_scut_flg = 0;
        this.ios_btag_scut_flg = 0;
        // Pad word for this frame. Released bits are found from old_gpad_key: reset_gpad_key =
        // ~(old & ~now) has every bit set except those held last frame and not now, so ANDing joy
        // with it drops released keys.
        long pad_key = 0L;
        long pad_joy = pad_key;
        this.global_joy = pad_joy;
        // -202 is ~201, and 201 = 1 | 8 | 64 | 128, so this removes all four direction bits.
        pad_joy &= -202L;
        long pad_trg = (this.old_gpad_key & pad_key ^ -1L) & pad_key;
        this.global_trg = pad_trg;
        this.reset_gpad_key = (this.old_gpad_key & (pad_joy ^ -1L) ^ -1L);
        this.new_gpad_key = pad_joy;
        // Triggers are delivered only when the select key is not in the pad word.
        if ((pad_key & _KEY_DIR_SELECT) == 0L)
        {
            // A trigger happens on a new pad press or a pending cursor press (sys_key_flg == 1).
            if (escflg || this.l_code_escape_on || pad_trg != 0L || this.sys_key_flg == 1)
            {
                this.sys_move_key_timer = 0;
                if (this.sys_key_flg == 1)
                {
                    this.sys_key_flg = 2;
                }
                long trg_bits = this.icade_joy_data_get(this.icade_btn_num) | pad_trg;
                // Directions blocked by tag bits are stripped: -65, -129, -9 and -2 remove right,
                // left, down and up.
                if ((this.tag_typ_flg & 8192) != 0)
                {
                    trg_bits &= -65L;
                }
                if ((this.tag_typ_flg & 16384) != 0)
                {
                    trg_bits &= -129L;
                }
                if ((this.tag_typ_flg & 32768) != 0)
                {
                    trg_bits &= -9L;
                }
                if ((this.tag_typ_flg & 65536) != 0)
                {
                    trg_bits &= -2L;
                }
                gameLibWork.joyTrg |= trg_bits;
                gameLibWork.joyAddTrg |= trg_bits;
                gameLibWork.joyNowTrg |= trg_bits;
                this.icade_joy_mem |= trg_bits;
                // Turns a cursor step into the trigger of a tagged direction button, if one was
                // requested.
                this.btntrg_tag_typ_set();
                // Inside the cooldown, back and menu are cancelled so one press cannot fire them
                // twice in a row.
                if (this.menu_ok_wait > 0)
                {
                    this.l_code_escape_on = (this.code_escape_on = false);
                    escflg = (this.code_menu_on = false);
                }
                if (this.l_code_escape_on || this.code_escape_on)
                {
                    this.menu_ok_wait = 2;
                    this.onKeyEventBack(1);
                }
                if (escflg || this.code_menu_on)
                {
                    this.menu_ok_wait = 2;
                    this.onKeyEventMenu();
                }
            }
        }
        // Held bits: KEY_DIR_SC_UP selects every mapped button (mask 4095, bits 0-11). 1920 is 128
        // | 256 | 512 | 1024, so every tagged direction pair is asked for. Bits released this
        // frame are then masked off.
        long joy_bits = this.icade_joy_data_get(KEY_DIR_SC_UP);
        joy_bits |= this.dim_key_tag_dir_btn_get(1920);
        joy_bits |= pad_joy;
        joy_bits &= this.reset_gpad_key;
        // While a trb result, zoom or its hold-over is active, directions are stripped.
        // DEF_KEY_MOVE is also kept in the reset mask so those joy bits are not cleared by the
        // release mask.
        if (this.trb_button_ret != 0L || zoom_on != 0 || this.zoom_up_down_flg_old != 0L)
        {
            joy_bits &= -65L;
            joy_bits &= -129L;
            joy_bits &= -9L;
            joy_bits &= -2L;
            this.reset_gpad_key |= (long)DEF_KEY_MOVE;
        }
        // Hold-over counter: 2 frames after zoom, 1 frame after a trb result, so directions stay
        // suppressed briefly after the event ends.
        if (this.zoom_up_down_flg_old > 0L)
        {
            this.zoom_up_down_flg_old -= 1L;
        }
        if (zoom_on != 0)
        {
            this.zoom_up_down_flg_old = 2L;
        }
        else if (this.trb_button_ret != 0L && this.zoom_up_down_flg_old == 0L)
        {
            this.zoom_up_down_flg_old = 1L;
        }
        if ((this.tag_typ_flg & 8192) != 0)
        {
            joy_bits &= -65L;
        }
        if ((this.tag_typ_flg & 16384) != 0)
        {
            joy_bits &= -129L;
        }
        if ((this.tag_typ_flg & 32768) != 0)
        {
            joy_bits &= -9L;
        }
        if ((this.tag_typ_flg & 65536) != 0)
        {
            joy_bits &= -2L;
        }
        // Released bits are cleared before new held bits are added, so a key pressed again in the
        // same frame stays on.
        gameLibWork.joy &= this.reset_gpad_key;
        gameLibWork.joyAdd &= this.reset_gpad_key;
        gameLibWork.joy |= joy_bits;
        gameLibWork.joyAdd |= joy_bits;
        this.icade_joy_mem |= joy_bits;
        // Cursor auto-repeat. At timer 0 the current delta is saved and applied. From 8 the timer
        // drops to 4 and the saved delta is replayed. For example, a step on the trigger frame is
        // repeated 8 frames later and then every 4 frames while the key state stays set.
        if (this.sys_key_flg != 0 && (this.sys_move_key_timer == 0 || this.sys_move_key_timer >= 8))
        {
            if (this.sys_move_key_timer >= 8)
            {
                this.sys_move_key_timer = 4;
                this.sys_menu_csr_add_x = this.sys_menu_csr_add_x_old;
                this.sys_menu_csr_add_y = this.sys_menu_csr_add_y_old;
                this.btntrg_tag_typ_set();
            }
            else
            {
                this.sys_menu_csr_add_x_old = this.sys_menu_csr_add_x;
                this.sys_menu_csr_add_y_old = this.sys_menu_csr_add_y;
            }
            this.dim_key_csr_move(this.sys_menu_csr_add_x, this.sys_menu_csr_add_y);
            this.sys_menu_csr_add_x = (this.sys_menu_csr_add_y = 0);
        }
        // State 3 ends here, so the next frame starts idle.
        if (this.sys_key_flg == 3)
        {
            this.sys_key_flg = 0;
        }
        if (this.sys_key_flg == 0 && this.sys_key_wait > 0)
        {
            this.sys_key_wait--;
        }
        this.sys_move_key_timer++;
        // Per-frame requests are dropped. dim_key_flg, tag_typ_flg, the cursor sound and loop
        // flags, and the icade action requests must all be raised again before the next call.
        this.dim_key_flg = 0;
        this.tag_typ_flg = 0;
        this.icade_cur_snd_ok = 1;
        this.icade_cur_loop_typ = 0;
        this.icase_joy_act_clr();
        // 99999 marks that output happened. Only smaller values set elsewhere are counted down
        // here; 99999 itself is left as is.
        if (this.icade_joy_mem != 0L)
        {
            this.icade_btn_on_cnt = 99999;
        }
        else if (this.icade_btn_on_cnt > 0 && this.icade_btn_on_cnt != 99999)
        {
            this.icade_btn_on_cnt--;
        }
        // During zoom, the direction bits are removed from every output word.
        if (this.zoom_down_flg != 0 || this.zoom_up_flg != 0)
        {
            this.global_trg &= -202L;
            this.global_joy &= -202L;
            this.global_trg &= -202L;
            gameLibWork.joy &= -202L;
            gameLibWork.joyAdd &= -202L;
            gameLibWork.joyTrg &= -202L;
            gameLibWork.joyAddTrg &= -202L;
            this.icade_joy_mem &= -202L;
        }
        gameLibWork.joyCntPad = 0L;
        gameLibWork.joyPad = 0L;
        if (gameLibWork.joyCntPadCnt > 0L)
        {
            gameLibWork.joyCntPadCnt -= 1L;
        }
        // Select key repeat. The first press emits at once and sets 10. The counter drops by 1
        // each frame, and while held, reaching 4 adds 5 and emits again. That gives a repeat 6
        // frames after the press and then every 5 frames; joyPad shows the raw hold every frame.
        if (selectHeld != 0)
        {
            if (gameLibWork.joyCntPadCnt == 0L)
            {
                gameLibWork.joyCntPad = (long)_KEY_DIR_SELECT;
                gameLibWork.joyCntPadCnt = 10L;
            }
            else if (gameLibWork.joyCntPadCnt < 5L)
            {
                gameLibWork.joyCntPadCnt += 5L;
                gameLibWork.joyCntPad = (long)_KEY_DIR_SELECT;
            }
            gameLibWork.joyPad = (long)_KEY_DIR_SELECT;
        }
        this.st_select_key = 0L;
    }

    /// <summary>
    /// Turns the pending cursor delta into a direction: 3 left, 1 right, 0 up, 2 down, with x
    /// checked before y. Tag bit 2048 records that direction in icade_btn_num_trg. The other tag
    /// bits send a trigger for the tagged button that matches the direction: 128 with up,
    /// SYS_KEY_BUTTON_OFF with down, MOVE_END with left, ON with right. At most one button is sent
    /// from each vertical and horizontal pair.
    /// </summary>
    private void btntrg_tag_typ_set()
    {
        gameSystem.GameLib gameLibWork = this.gameLibWork;
        int dir = -1;
        if (this.sys_menu_csr_add_x < 0)
        {
            dir = 3;
        }
        else if (this.sys_menu_csr_add_x > 0)
        {
            dir = 1;
        }
        else if (this.sys_menu_csr_add_y < 0)
        {
            dir = 0;
        }
        else if (this.sys_menu_csr_add_y > 0)
        {
            dir = 2;
        }
        if ((this.tag_typ_flg & 2048) != 0 && (dir == 3 || dir == 1 || dir == 0 || dir == 2))
        {
            this.icade_btn_num_trg = dir;
        }
        if ((this.tag_typ_flg & 128) != 0 && dir == 0)
        {
            long bits = this.dim_key_tag_dir_btn_get(128);
            gameLibWork.joyTrg |= bits;
            gameLibWork.joyAddTrg |= bits;
            gameLibWork.joyNowTrg |= bits;
            this.icade_joy_mem |= bits;
        }
        else if ((this.tag_typ_flg & SYS_KEY_BUTTON_OFF) != 0 && dir == 2)
        {
            long bits = this.dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_OFF);
            gameLibWork.joyTrg |= bits;
            gameLibWork.joyAddTrg |= bits;
            gameLibWork.joyNowTrg |= bits;
            this.icade_joy_mem |= bits;
        }
        if ((this.tag_typ_flg & SYS_KEY_BUTTON_MOVE_END) != 0 && dir == 3)
        {
            long bits = this.dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_MOVE_END);
            gameLibWork.joyTrg |= bits;
            gameLibWork.joyAddTrg |= bits;
            gameLibWork.joyNowTrg |= bits;
            this.icade_joy_mem |= bits;
        }
        else if ((this.tag_typ_flg & SYS_KEY_BUTTON_ON) != 0 && dir == 1)
        {
            long bits = this.dim_key_tag_dir_btn_get(SYS_KEY_BUTTON_ON);
            gameLibWork.joyTrg |= bits;
            gameLibWork.joyAddTrg |= bits;
            gameLibWork.joyNowTrg |= bits;
            this.icade_joy_mem |= bits;
        }
    }

    /// <summary>
    /// Moves the grid cursor by (addx, addy) over a 10-column grid with check_key_dim_y rows. Empty
    /// cells are skipped. Moving right past the last button jumps to column 0. Moving left, or any
    /// move with loop type 0, walks left to the nearest filled cell. A wrap marked by a tag bit
    /// becomes a page-over direction trigger.
    /// </summary>
    private void dim_key_csr_move(int addx, int addy)
    {
        // No rows means an empty grid; nothing to move on.
        if (this.check_key_dim_y <= 0)
        {
            return;
        }
        if (addx == 0 && addy == 0)
        {
            return;
        }
        int old_x = this.check_dim_key_csr_x;
        int old_y = this.check_dim_key_csr_y;
        this.check_dim_key_csr_x += addx;
        this.check_dim_key_csr_y += addy;
        // Vertical wrap: above the top row goes to the bottom, below the bottom row goes to the
        // top row.
        while (this.check_dim_key_csr_y < 0)
        {
            this.check_dim_key_csr_y += this.check_key_dim_y;
        }
        while (this.check_dim_key_csr_y >= this.check_key_dim_y)
        {
            this.check_dim_key_csr_y = 0;
        }
        // Left of column 0 becomes column 9. The empty-cell walk then lands on the row's last
        // button: from column 0, left gives 9, then it steps down to the last filled column.
        while (this.check_dim_key_csr_x < 0)
        {
            this.check_dim_key_csr_x += 10;
        }
        int wrap_x = 0;
        int wrap_y = 0;
        while (this.check_dim_key_csr_x >= 0 && this.check_dim_key_csr_y >= 0 && this.check_key_dim_tbl[this.check_dim_key_csr_x][this.check_dim_key_csr_y] == -1)
        {
            if (addx > 0)
            {
                this.check_dim_key_csr_x = 0;
                wrap_x = 1;
            }
            else if (addx < 0 || this.icade_cur_loop_typ == 0)
            {
                this.check_dim_key_csr_x--;
                wrap_x = -1;
            }
            // Only loop type 1 also adjusts the row while searching for a filled cell.
            if (this.icade_cur_loop_typ != 1)
            {
                continue;
            }
            if (addy > 0)
            {
                this.check_dim_key_csr_y = 0;
                wrap_y = 1;
            }
            else if (addy < 0)
            {
                this.check_dim_key_csr_y--;
                wrap_y = -1;
            }
        }
        // The search can step to -1 when a row has no filled cell to its left; the cursor is
        // clamped back to 0.
        if (this.check_dim_key_csr_x < 0)
        {
            this.check_dim_key_csr_x = 0;
        }
        if (this.check_dim_key_csr_y < 0)
        {
            this.check_dim_key_csr_y = 0;
        }
        int snd = this.icade_cur_snd_ok;
        // Page-over: a wrap in a direction whose raw input is blocked by tag bits
        // 8192/16384/32768/65536 sends that direction's trigger instead, notes where it happened,
        // and silences the cursor sound.
        if (wrap_x != 0 || wrap_y != 0)
        {
            gameSystem.GameLib gameLibWork = this.gameLibWork;
            long bits = 0L;
            if (wrap_x > 0 && (this.tag_typ_flg & 8192) != 0)
            {
                bits |= 64L;
            }
            else if (wrap_x < 0 && (this.tag_typ_flg & 16384) != 0)
            {
                bits |= 128L;
            }
            if (wrap_y > 0 && (this.tag_typ_flg & 32768) != 0)
            {
                bits |= 8L;
            }
            else if (wrap_y < 0 && (this.tag_typ_flg & 65536) != 0)
            {
                bits |= 1L;
            }
            if (bits != 0L)
            {
                gameLibWork.joyTrg |= bits;
                gameLibWork.joyAddTrg |= bits;
                gameLibWork.joyNowTrg |= bits;
                this.icade_joy_mem |= bits;
                this.icade_page_over = 1;
                this.icade_page_over_x = this.check_dim_key_csr_x;
                this.icade_page_over_y = this.check_dim_key_csr_y;
                snd = 0;
            }
        }
        // Selection and the cursor sound are updated only when the cursor really moved and grid
        // mode was requested this frame.
        if (old_x != this.check_dim_key_csr_x || old_y != this.check_dim_key_csr_y)
        {
            if (this.dim_key_flg == 0)
            {
                return;
            }
            this.icade_csr_move_num_set(this.check_dim_key_csr_x, this.check_dim_key_csr_y, snd);
        }
    }

    /// <summary>
    /// Builds check_key_dim_tbl as rows of up to 10 button indexes in reading order.
    /// chk_dim_near_idx returns the buttons one at a time by ascending key. A new row starts when a
    /// button's y bucket is greater than the previous one, and the unused cells of a row are set to
    /// -1. The pending cursor restore is then applied.
    /// </summary>
    private void check_dim_key_get()
    {
        this.check_key_dim_min_idx = -1;
        this.check_key_dim_x = (this.check_key_dim_y = 0);
        this.check_key_dim_x_max = (this.check_key_dim_y_max = 0);
        int done = 0;
        while (done == 0)
        {
            int near_idx = this.chk_dim_near_idx(this.check_key_dim_min_idx);
            // The first button found starts cell (0,0).
            if (this.check_key_dim_min_idx == -1 && near_idx != -1)
            {
                this.check_key_dim_sx = 0;
                this.check_key_dim_sy = 0;
                this.check_key_dim_min_idx = near_idx;
            }
            else if (near_idx != -1)
            {
                int bkt_x = (int)this.sys_button_key[near_idx, 0] / 4;
                int bkt_y = (int)this.sys_button_key[near_idx, 1] / 4;
                // A greater y bucket closes the current row: its tail is padded with -1 and x
                // restarts at 0.
                if (bkt_y > this.check_key_dim_min_y)
                {
                    for (int i = this.check_key_dim_x; i < 10; i++)
                    {
                        this.check_key_dim_tbl[i][this.check_key_dim_y] = -1;
                    }
                    this.check_key_dim_y++;
                    this.check_key_dim_y_max = this.check_key_dim_y;
                    if (this.check_key_dim_x_max < this.check_key_dim_x)
                    {
                        this.check_key_dim_x_max = this.check_key_dim_x;
                    }
                    this.check_key_dim_x = 0;
                }
                this.check_key_dim_min_idx = near_idx;
            }
            else
            {
                done = 1;
            }
            if (done == 0 && this.check_key_dim_min_idx != -1)
            {
                this.check_key_dim_tbl[this.check_key_dim_x][this.check_key_dim_y] = this.check_key_dim_min_idx;
                this.check_key_dim_min_x = (int)this.sys_button_key[this.check_key_dim_min_idx, 0] / 4;
                this.check_key_dim_min_y = (int)this.sys_button_key[this.check_key_dim_min_idx, 1] / 4;
                this.check_key_dim_x++;
            }
        }
        // Closes the last row if it holds any button; an empty scan leaves 0 rows.
        if (this.check_key_dim_x > 0)
        {
            for (int j = this.check_key_dim_x; j < 10; j++)
            {
                this.check_key_dim_tbl[j][this.check_key_dim_y] = -1;
            }
            this.check_key_dim_y++;
            this.check_key_dim_y_max = this.check_key_dim_y;
            if (this.check_key_dim_x_max < this.check_key_dim_x)
            {
                this.check_key_dim_x_max = this.check_key_dim_x;
            }
        }
        if (this.check_dim_key_csr_num != -1)
        {
            // A negative wait turns into an immediate restore as soon as the grid has any cell.
            if (this.check_dim_key_csr_num_chg_wait < 0 && this.check_key_dim_x_max > 0 && this.check_key_dim_y_max > 0)
            {
                this.check_dim_key_csr_num_chg_wait = 0;
            }
            if (this.check_dim_key_csr_num_chg_wait == 0)
            {
                if (this.check_key_dim_x_max > 0 && this.check_key_dim_y_max > 0)
                {
                    int csr_x = 0;
                    int csr_y = 0;
                    int found = 0;
                    // Finds the cell holding the requested button number. If it is not found, the
                    // cursor stays at (0,0).
                    for (int y = 0; y < this.check_key_dim_y_max; y++)
                    {
                        for (int x = 0; x < this.check_key_dim_x_max; x++)
                        {
                            this.check_key_dim_min_idx = (int)this.check_key_dim_tbl[x][y];
                            if (this.check_key_dim_min_idx != -1)
                            {
                                int btn_num = (int)this.sys_button_key[this.check_key_dim_min_idx, KEY_DIR_SC_UP];
                                if (btn_num == this.check_dim_key_csr_num)
                                {
                                    csr_x = x;
                                    csr_y = y;
                                    found = 1;
                                    break;
                                }
                            }
                        }
                        if (found != 0)
                        {
                            break;
                        }
                    }
                    this.check_dim_key_csr_x = csr_x;
                    this.check_dim_key_csr_y = csr_y;
                }
                else
                {
                    this.check_dim_key_csr_x = (this.check_dim_key_csr_y = 0);
                }
                this.check_dim_key_csr_num = -1;
            }
            else if (this.check_dim_key_csr_num_chg_wait > 0)
            {
                this.check_dim_key_csr_num_chg_wait--;
            }
        }
    }

    /// <summary>
    /// Returns the active button with the smallest key that is still greater than idx's key, or -1
    /// when none remains. The key is y bucket × 1024 + x bucket with 4-pixel buckets, so the order
    /// is row by row as long as x / 4 stays under 1024. For example, a button at (40,8) gets key 2
    /// × 1024 + 10 = 2058. Two buttons with the same key give only the first in index order,
    /// because the next call needs a strictly greater key.
    /// </summary>
    private int chk_dim_near_idx(int idx)
    {
        int min_key = 9999999;
        int bkt_x;
        int bkt_y = bkt_x = 0;
        int result = -1;
        if (idx != -1)
        {
            bkt_x = (int)this.sys_button_key[idx, 0] / 4;
            bkt_y = (int)this.sys_button_key[idx, 1] / 4;
            idx = bkt_y * SYS_KEY_BUTTON_MOVE_END + bkt_x;
        }
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            // Only active slots whose type is 10 or 14-44 take part in the grid.
            if (this.sys_button_key[i, KEY_DIR_SC_UP] != -1L)
            {
                int typ = (int)this.sys_button_key[i, 11];
                switch (typ)
                {
                    case 10:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                    case 27:
                    case 28:
                    case 29:
                    case 30:
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                    case 37:
                    case 38:
                    case 39:
                    case 40:
                    case 41:
                    case 42:
                    case 43:
                    case 44:
                        bkt_x = (int)this.sys_button_key[i, 0] / 4;
                        bkt_y = (int)this.sys_button_key[i, 1] / 4;
                        int key = bkt_y * SYS_KEY_BUTTON_MOVE_END + bkt_x;
                        if (key < min_key && key > idx)
                        {
                            min_key = key;
                            result = i;
                        }
                        break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Restores each active rectangle from its base copy in columns 4-7, then grows it. Over
    /// KEY_DIR_1 passes, each side is widened by 1 unless the widened rectangle would overlap
    /// another active button whose tag is not 5. Gaps between buttons are filled so a coordinate
    /// press lands on a button. Buttons earlier in index order grow first in each pass.
    /// </summary>
    private void sys_key_resize()
    {
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            int btn_num = (int)this.sys_button_key[i, KEY_DIR_SC_UP];
            if (btn_num != -1)
            {
                this.sys_button_key[i, 0] = this.sys_button_key[i, 4];
                this.sys_button_key[i, 1] = this.sys_button_key[i, 5];
                this.sys_button_key[i, 2] = this.sys_button_key[i, 6];
                this.sys_button_key[i, 3] = this.sys_button_key[i, 7];
            }
        }
        for (int j = 0; j < KEY_DIR_1; j++)
        {
            for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
            {
                int btn_num = (int)this.sys_button_key[i, KEY_DIR_SC_UP];
                if (btn_num != -1)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        int x1 = (int)this.sys_button_key[i, 0];
                        int y1 = (int)this.sys_button_key[i, 1];
                        int x2 = (int)this.sys_button_key[i, 0] + (int)this.sys_button_key[i, 2];
                        int y2 = (int)this.sys_button_key[i, 1] + (int)this.sys_button_key[i, 3];
                        bool hit = false;
                        switch (k)
                        {
                            case 0:
                                x1--;
                                break;
                            case 1:
                                y1--;
                                break;
                            case 2:
                                x2++;
                                break;
                            case 3:
                                y2++;
                                break;
                        }
                        for (int l = 0; l < KEY_ALL_WORK_IDX; l++)
                        {
                            int oth_num = (int)this.sys_button_key[l, KEY_DIR_SC_UP];
                            int oth_tag = (int)this.sys_button_key[l, KEY_DIR_SC_DN];
                            if (oth_num != -1 && i != l && oth_tag != 5)
                            {
                                int ox1 = (int)this.sys_button_key[l, 0];
                                int oy1 = (int)this.sys_button_key[l, 1];
                                int ox2 = (int)this.sys_button_key[l, 0] + (int)this.sys_button_key[l, 2];
                                int oy2 = (int)this.sys_button_key[l, 1] + (int)this.sys_button_key[l, 3];
                                // Half-open overlap test: rectangles that only touch at an edge do
                                // not count as hitting.
                                if (x1 < ox2 && x2 > ox1 && y1 < oy2 && y2 > oy1)
                                {
                                    hit = true;
                                    break;
                                }
                            }
                        }
                        if (!hit)
                        {
                            this.sys_button_key[i, 0] = x1;
                            this.sys_button_key[i, 1] = y1;
                            this.sys_button_key[i, 2] = x2 - x1;
                            this.sys_button_key[i, 3] = y2 - y1;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Presses every active button whose rectangle (after sys_key_resize) contains (x, y). Action 1
    /// sets held and trigger bits and menu_select_flg. Action 3 sets only held bits. Action 2
    /// passes the guard, but the hit test needs 1 or 3, so it only reruns the resize. Each button's
    /// bit is 1 shifted by its type in column 11.
    /// </summary>
    private void sys_key_chk(int x, int y, int action)
    {
        gameSystem.GameLib gameLibWork = this.gameLibWork;
        if (action != 1 && action != 3 && action != 2)
        {
            return;
        }
        this.sys_key_resize();
        int press_cnt = 0;
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            int btn_num = (int)this.sys_button_key[i, KEY_DIR_SC_UP];
            if (btn_num != -1 && x >= this.sys_button_key[i, 0] && x < this.sys_button_key[i, 0] + this.sys_button_key[i, 2] && y >= this.sys_button_key[i, 1] && y < this.sys_button_key[i, 1] + this.sys_button_key[i, 3] && (action == 1 || action == 3))
            {
                bool pressed = false;
                int btn_tag = (int)this.sys_button_key[i, KEY_DIR_SC_DN];
                // Tag 1 buttons also become the current selection.
                if (btn_tag == 1)
                {
                    gameLibWork.selNum = (this.shared_data._selNum = btn_num);
                    pressed = true;
                }
                else
                {
                    pressed = true;
                }
                // After one button has been pressed, a tag 5 button ends the scan.
                if (press_cnt > 0 && this.sys_button_key[i, KEY_DIR_SC_DN] == 5L)
                {
                    break;
                }
                if (pressed)
                {
                    if (this.icade_not_flip_flg == 0)
                    {
                        long bit = 1 << (int)this.sys_button_key[i, 11];
                        // Bits are output only while icade_btn_on_cnt is positive. icade_joy_mem
                        // is set either way, which arms the counter at the end of the frame.
                        if (this.icade_btn_on_cnt > 0)
                        {
                            gameLibWork.joy |= bit;
                            gameLibWork.joyAdd |= bit;
                            if (action == 1)
                            {
                                gameLibWork.joyTrg |= bit;
                                gameLibWork.joyAddTrg |= bit;
                                gameLibWork.joyNowTrg |= bit;
                                this.shared_data.menu_select_flg = 1;
                            }
                            press_cnt++;
                        }
                        this.icade_joy_mem |= bit;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Column 14 is a lifetime counter, decremented per call. When it reaches 0 or below, the slot
    /// is freed by setting its number to -1.
    /// </summary>
    private void sys_key_time_chk()
    {
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            int btn_num = (int)this.sys_button_key[i, KEY_DIR_SC_UP];
            if (btn_num != -1 && --this.sys_button_key[i, 14] <= 0L)
            {
                this.sys_button_key[i, KEY_DIR_SC_UP] = -1L;
            }
        }
    }

    /// <summary>
    /// Tag 1 enables grid mode for this frame. Any non-zero tag sets bit 1 &lt;&lt; tag, for
    /// example tag 13 gives 8192 (right page-over) and tag 12 gives 4096. Both are cleared at the
    /// end of dim_key_move_ctrl.
    /// </summary>
    private void sys_key_req_num_tag(int req_num, int tag)
    {
        if (tag == 1)
        {
            this.dim_key_flg = 1;
        }
        if (tag != 0)
        {
            this.tag_typ_flg |= 1 << tag;
        }
        this.sys_key_req_num = req_num;
        this.sys_key_req_tag = tag;
    }

    /// <summary>
    /// Writes the default physical button for each of the seven function slots sys_save[102..108].
    /// The -1 entry ends the table, so exactly seven slots are written.
    /// </summary>
    private void icade_btn_data_init()
    {
        int i = 0;
        gameSystem.GameLib gameLibWork = this.gameLibWork;
        short[] btn_tbl = new short[]
        {
            9,
            11,
            4,
            8,
            10,
            7,
            5,
            -1
        };
        for (i = 0; btn_tbl[i] != -1; i++)
        {
            int slot = 102 + i;
            gameLibWork.sys_save[slot] = (sbyte)btn_tbl[i];
        }
    }

    /// <summary>
    /// True when any slot 102-108 is zero, meaning the button mapping has to be initialised.
    /// </summary>
    private bool icade_btn_data_init_chk()
    {
        bool result = false;
        if (this.gameLibWork.sys_save[102] == 0)
        {
            result = true;
        }
        else
        {
            for (int i = 102; i <= 108; i++)
            {
                if (this.gameLibWork.sys_save[i] == 0)
                {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }

    private void icade_key_ctrl()
    {
        // The grid must be rebuilt before the input step, because confirm and cursor moves read
        // check_key_dim_tbl.
        this.check_dim_key_get();
        this.dim_key_move_ctrl();
    }

    /// <summary>
    /// Requests last until the end of the next dim_key_move_ctrl, which calls this.
    /// </summary>
    private void icase_joy_act_clr()
    {
        for (int i = 0; i < KEY_DIR_SC_UP; i++)
        {
            this.icade_joy_act[i] = 0;
        }
    }

    /// <summary>
    /// Resolves a key code to a button through two table lookups; an unknown code (-1) is ignored.
    /// </summary>
    private void xplay_btn_act_req(int keyCode, int type)
    {
        int tbl_idx = this.icade_key_code_tbl_idx_get(keyCode);
        if (tbl_idx == -1)
        {
            return;
        }
        int key_idx = this.icade_key_code_idx_get(tbl_idx);
        this.icase_joy_act_req_set(key_idx, type);
    }

    /// <summary>
    /// idx is a function slot 102-108; the request goes to the physical button stored there.
    /// </summary>
    private void icase_joy_act_req(int idx, int type)
    {
        if (idx < 102 || idx > 108)
        {
            return;
        }
        int key_idx = (int)this.gameLibWork.sys_save[idx];
        this.icase_joy_act_req_set(key_idx, type);
    }

    /// <summary>
    /// Only mapped buttons from 4 up that are request-only accept a request. The type is stored
    /// plus 1, so 0 means none.
    /// </summary>
    private void icase_joy_act_req_set(int idx, int type)
    {
        if (idx < 4 || idx >= KEY_DIR_SC_UP)
        {
            return;
        }
        if (this.icade_joy_act_chk[idx] == 0)
        {
            return;
        }
        this.icade_joy_act[idx] = (sbyte)(type + 1);
    }

    /// <summary>
    /// Returns the table bits for a physical button. Request-only buttons give bits only while a
    /// request is pending, using the stored type as the column. The other buttons always give
    /// column 0. -2 and -3 are returned as is for back and menu.
    /// </summary>
    private long icase_joy_act_chk(int idx)
    {
        long bits = 0L;
        int row = (int)this.icade_joy_data_idx[idx];
        if (this.icade_joy_act_chk[idx] != 0)
        {
            int act = (int)this.icade_joy_act[idx];
            if (act > 0)
            {
                bits = this.icade_joy_tbl[row][act - 1];
            }
        }
        else
        {
            bits = this.icade_joy_tbl[row][0];
        }
        return bits;
    }

    /// <summary>
    /// Rebuilds the button-to-row mapping. Buttons 0-3 are the four direction rows and are always
    /// active. A button from 4 up, assigned to slot 102 + n, uses row 4 + n and the request flag
    /// act_chk_tbl[n]. Slots 102-104 are always active and 105-108 work only on request. A button
    /// found in no slot keeps its previous entries.
    /// </summary>
    private void icade_joy_data_work_set()
    {
        gameSystem.GameLib gameLibWork = this.gameLibWork;
        sbyte[] act_chk_tbl = new sbyte[]
        {
            0,
            0,
            0,
            1,
            1,
            1,
            1
        };
        this.icade_joy_data_idx[0] = 0;
        this.icade_joy_data_idx[1] = 1;
        this.icade_joy_data_idx[2] = 2;
        this.icade_joy_data_idx[3] = 3;
        this.icade_joy_act_chk[0] = 0;
        this.icade_joy_act_chk[1] = 0;
        this.icade_joy_act_chk[2] = 0;
        this.icade_joy_act_chk[3] = 0;
        for (int btn = 4; btn < KEY_DIR_SC_UP; btn++)
        {
            int slot = -1;
            for (int i = 102; i <= 108; i++)
            {
                if ((int)gameLibWork.sys_save[i] == btn)
                {
                    slot = i;
                    break;
                }
            }
            if (slot != -1)
            {
                int slot_ofs = slot - 102;
                this.icade_joy_data_idx[btn] = (sbyte)(4 + slot_ofs);
                this.icade_joy_act_chk[btn] = act_chk_tbl[slot_ofs];
            }
        }
        this.icase_joy_act_clr();
    }

    /// <summary>
    /// ORs the table bits of each selected button in the mask into one word. Rows holding -2 or -3
    /// set code_escape_on or code_menu_on instead. Both flags are reset on entry, so they show only
    /// the last call's buttons. A negative button number or icade_not_flip_flg gives 0.
    /// </summary>
    private long icade_joy_data_get(int btnNum)
    {
        long bits = 0L;
        this.code_escape_on = (this.code_menu_on = false);
        if (btnNum < 0 || this.icade_not_flip_flg != 0)
        {
            return 0L;
        }
        int mask;
        if (btnNum >= KEY_DIR_SC_UP)
        {
            mask = 4095;
        }
        else
        {
            mask = 1 << btnNum;
        }

        for (int i = 0; i < KEY_DIR_SC_UP; i++)
        {
            if ((mask & 1 << i) != 0 && this.icade_button_selected[i])
            {
                long act_bits = this.icase_joy_act_chk(i);
                if (act_bits == -2L)
                {
                    this.code_escape_on = true;
                }
                else if (act_bits == -3L)
                {
                    this.code_menu_on = true;
                }
                else if (act_bits != 0L)
                {
                    bits |= act_bits;
                }
            }
        }
        return bits;
    }

    /// <summary>
    /// Returns the first active slot whose column typ equals dat, or -1.
    /// </summary>
    private int sys_button_key_idx_get(int typ, int dat)
    {
        int result = -1;
        for (int i = 0; i < KEY_ALL_WORK_IDX; i++)
        {
            if (this.sys_button_key[i, KEY_DIR_SC_UP] != -1L && this.sys_button_key[i, typ] == (long)dat)
            {
                result = i;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Bit for the button carrying this tag: 1 shifted by its type. It gives 0 when the tag is 0,
    /// no button has the tag, or the type is 0.
    /// </summary>
    private long dim_key_tag_joy_get(int tag)
    {
        long bits = 0L;
        if (tag != 0)
        {
            int btn_idx = this.sys_button_key_idx_get(KEY_DIR_SC_DN, tag);
            if (btn_idx != -1)
            {
                int typ = (int)this.sys_button_key[btn_idx, 11];
                if (typ != 0)
                {
                    bits = (long)(1 << typ);
                }
            }
        }
        return bits;
    }

    /// <summary>
    /// For each requested tag bit whose direction button is held, picks the tag of the matching
    /// on-screen button. Up gives 7 and down 9; left gives 10 and right 8. At most one of each pair
    /// is taken, up before down and left before right. For example, 1920 with up and left held
    /// returns the bits of the tag 7 and tag 10 buttons.
    /// </summary>
    private long dim_key_tag_dir_btn_get(int tagFlg)
    {
        long bits = 0L;
        int dir_tag = 0;
        if ((tagFlg & 128) != 0 && this.icade_button_selected[0])
        {
            dir_tag = 7;
        }
        else if ((tagFlg & SYS_KEY_BUTTON_OFF) != 0 && this.icade_button_selected[2])
        {
            dir_tag = 9;
        }
        bits |= this.dim_key_tag_joy_get(dir_tag);
        dir_tag = 0;
        if ((tagFlg & SYS_KEY_BUTTON_MOVE_END) != 0 && this.icade_button_selected[3])
        {
            dir_tag = 10;
        }
        else if ((tagFlg & SYS_KEY_BUTTON_ON) != 0 && this.icade_button_selected[1])
        {
            dir_tag = 8;
        }
        bits |= this.dim_key_tag_joy_get(dir_tag);
        return bits;
    }

    /// <summary>
    /// Button number at grid cell (x, y), or -1 for an empty cell.
    /// </summary>
    private int icade_pos_num_get(int x, int y)
    {
        gameSystem.GameLib gameLibWork = this.gameLibWork;
        int btn_idx = (int)this.check_key_dim_tbl[x][y];
        int result = -1;
        if (btn_idx != -1)
        {
            result = (int)this.sys_button_key[btn_idx, KEY_DIR_SC_UP];
        }
        return result;
    }

    /// <summary>
    /// Makes the button under the cursor the current selection and plays the cursor sound when snd
    /// is non-zero; empty cells change nothing.
    /// </summary>
    private void icade_csr_move_num_set(int x, int y, int snd)
    {
        gameSystem.GameLib gameLibWork = this.gameLibWork;
        int btn_num = this.icade_pos_num_get(x, y);
        if (btn_num >= 0)
        {
            gameLibWork.selNum = (this.shared_data._selNum = btn_num);
            if (snd != 0)
            {
                this.snd_req_sub(gameLibWork, KEY_DIR_9, 1);
            }
        }
    }
}
