/*
 * Turns recorded touch events and tilt-sensor readings into per-frame key flags. Each frame
 * sys_touch_ctrl swaps the two banks of sys_touch_on_buff and replays the bank that was current
 * until the swap. It sends each event to sys_key_button_on, sys_key_button_move or
 * sys_key_button_off, which hit-test the finger against the button rectangles in sys_button_key,
 * OR flags into sys_on_key_buff and sys_off_key_buff, and call the handler that sys_key_proc picks
 * for the button. key_on_proc_ana turns a finger's offset from the analog pad centre into
 * eight-way direction bits in shared_data, and clears them when the finger leaves the pad. For
 * tilt, sys_katamuki_deg_init or sys_katamuki_init arms a recalibration. sys_katamui_sensor_ctrl
 * then captures base angles while init_wait counts down, and afterwards sets direction bits in
 * _katamuki_key_work when the current angles move past the dead zones.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;

/// <summary>
/// システム用　constant
/// </summary>
public partial class gameSystem {
    /// <summary>
    /// sys_touch_ctrl sets this to the value sys_touch_swap had before it flips, so it indexes the
    /// bank being replayed this frame.
    /// </summary>
    int sys_touch_now_idx;      // 今回再生するバンク
    /// <summary>
    /// Collects the flags of buttons hit by sys_key_button_move when it is called with mode 0.
    /// sys_touch_ctrl zeroes it at the start of every frame.
    /// </summary>
    long in_key_work;
    /// <summary>
    /// Collects the flags of buttons released by sys_key_button_off when it is called with mode 0.
    /// It is zeroed together with in_key_work.
    /// </summary>
    long out_key_work;
    /// <summary>
    /// Set to 1 while sys_touch_ctrl replays touch events and the move pad check, and set back to 0
    /// when it finishes.
    /// </summary>
    int key_ctrl_move_flg;
    /// <summary>
    /// Reset to 0 at the start of every sys_touch_ctrl call.
    /// </summary>
    int key_reset_buff_idx;
    /// <summary>
    /// While this is 0, sys_katamui_sensor_ctrl clears the tilt key and returns at once.
    /// sys_katamuki_deg_init sets it back to 0.
    /// </summary>
    int sensor_data_in;

    /// <summary>
    /// 四方向
    /// </summary>
    public static readonly int E_DIR_4DIR = 4096 / 4;

    /// <summary>
    /// 八方向
    /// </summary>
    public static readonly int E_DIR_8DIR = 4096 / 8;

    /// <summary>
    /// The indexes are [bank, event slot, field]. Field 0 is the event kind (0 on, 1 move, 2 off)
    /// and fields 1 and 2 are x and y. There are two banks with 32 event slots each.
    /// </summary>
    public static int[, ,] sys_touch_on_buff = new int[2, 32, 3];
    /// <summary>
    /// Event count per bank. sys_touch_ctrl zeroes the count of the bank it switches to and loops
    /// over the count of the other bank.
    /// </summary>
    public static int[] sys_touch_on_cnt = new int[2];
    /// <summary>
    /// Zeroed per bank alongside sys_touch_on_cnt on each swap.
    /// </summary>
    public static int[] sys_touch_off_cnt = new int[2];







    /// <summary>
    /// Holds the base, current, mv and nor angles, the dead zones, and the tilt key bits and
    /// strengths that sys_katamui_sensor_ctrl produces.
    /// </summary>
    public KATAMUKI_KEY _katamuki_key_work;
    /// <summary>
    /// Reference reading. An x of 9999 means no base has been captured, and init_wait counts the
    /// calls left that re-capture the base.
    /// </summary>
    public static KATAMUKI _sys_katamuki = new KATAMUKI();
    /// <summary>
    /// The latest sensor reading that sys_katamui_sensor_ctrl converts to angles on each call.
    /// </summary>
    public static KATAMUKI _sys_now_katamuki = new KATAMUKI();



    /// <summary>
    /// Touch x positions per finger slot, starting at -1. last_move_chk tests them, with old_mv_y2,
    /// against the move pad rectangle.
    /// </summary>
    public volatile int[] old_mv_x2 = { -1, -1, -1 };
    public volatile int[] old_mv_y2 = { -1, -1, -1 };

    /// <summary>
    /// Last eight-way bits from key_on_proc_ana. They are published once more when the finger
    /// enters the dead zone, then cleared.
    /// </summary>
    public static long old_key = 0;

    /// <summary>
    /// 移動中の座標再設定処理
    /// </summary>
    /// <param name="x">X.</param>
    /// <param name="y">Y.</param>
    /// <param name="mode">Mode.</param>
    public void sys_key_button_move(int x, int y, int mode)
    {
        int i;
        int one_chk, old_chk;
        int used_idx;
        // touch_posi_idx_chk maps the touch to a tracked touch slot. A result of -1 means there is
        // no slot, and the method then does nothing.
        int idx = touch_posi_idx_chk(x, y, mode);

        if (idx == -1) {
            return;
        }
        // While a key request wait is pending, all button handling from moves is skipped.
        if (shared_data.sys_key_req_wait != 0) {
            return;
        }
        one_chk = x;
        old_chk = y;

        i = 0;
        used_idx = -1;
        // Columns 0 to 3 of a sys_button_key row are left, top, width and height, and a left of -1
        // marks an unused row. Edges are inclusive, and the loop stops at the first hit, so the
        // lower index wins on overlap. For example, a row of 100,200,50,50 covers x 100..150 and y
        // 200..250.
        for (; i < KEY_ALL_WORK_IDX && used_idx == -1; i++) {
            if (sys_button_key[i, 0] != -1 && one_chk >= sys_button_key[i, 0] && one_chk <= (sys_button_key[i, 0] + sys_button_key[i, 2]) && old_chk >= sys_button_key[i, 1] && old_chk <= (sys_button_key[i, 1] + sys_button_key[i, 3])) {
                used_idx = i;
            }
        }
        int use_idx;

        use_idx = -1;
        // touch_posi_work[idx, 4] is the button this slot held before. If the finger is still on
        // it, use_idx stays -1 and nothing is released. Otherwise the old button becomes use_idx
        // so that it is released below.
        if (used_idx != -1) {//	USED発見時	
            if (touch_posi_work[idx, 4] == (long)used_idx) {	//	前回と同じなのでそのまま処理抜けします
            }
            else {
                use_idx = (int)touch_posi_work[idx, 4];
            }
        }
        else {
            // With no button under the finger, the button the slot held before becomes the
            // candidate for release.
            use_idx = (int)touch_posi_work[idx, 4];

            if (use_idx != KEY_DIR_MOVE) {
                // Only when the slot held no button are nearby buttons released. A button counts
                // as nearby when the finger is within 320 units of it on both axes, and an axis
                // where the finger lies inside the span counts as 0. For example, a finger at
                // x=500 against a span of 100..150 gives dx=350, so that button is kept.
                if (use_idx == -1) {
                    for (i = 0; i < KEY_ALL_WORK_IDX; i++) {
                        if (sys_button_key[i, 0] != -1) {
                            int dx = 0, dy = 0;

                            if (one_chk < sys_button_key[i, 0]) {
                                dx = (int)(sys_button_key[i, 0] - one_chk);
                            }
                            else if (one_chk > (sys_button_key[i, 0] + sys_button_key[i, 2])) {
                                dx = (int)(one_chk - ((int)(sys_button_key[i, 0] + sys_button_key[i, 2])));
                            }
                            if (old_chk < sys_button_key[i, 1]) {
                                dy = (int)(sys_button_key[i, 1] - old_chk);
                            }
                            else if (old_chk > (sys_button_key[i, 1] + sys_button_key[i, 3])) {
                                dy = (int)(old_chk - (int)((sys_button_key[i, 1] + sys_button_key[i, 3])));
                            }
                            if (dx < 320 && dy < 320) {
                                // Row 1 and row 2 of sys_button_set_move get the release point
                                // before the handler runs, so the handler sees where the finger
                                // left.
                                sys_button_set_move[i, 1, 0] = x;
                                sys_button_set_move[i, 1, 1] = y;
                                sys_button_set_move[i, 2, 0] = x;
                                sys_button_set_move[i, 2, 1] = y;

                                switch (sys_key_proc[i]) {
                                case 0:
                                default: break;
                                case 1: key_on_proc_menu(i, SYS_KEY_BUTTON_OFF); break;
                                case 2: key_on_proc(i, SYS_KEY_BUTTON_OFF); break;
                                case 3: key_on_proc_ana(i, SYS_KEY_BUTTON_OFF); break;
                                }
                                // The off flags carry both this button's flag and whatever this
                                // slot last turned on, so a key raised through the slot is
                                // released too.
                                sys_off_key_buff[sys_key_buff_idx] |= key_idx_flg_tbl[i] | last_sys_key_buff[idx];

                                // Clears the slot's last-on flags, the button's assignment and the
                                // slot's held button. This keeps a later release from reporting
                                // them again.
                                last_sys_key_buff[idx] = 0;
                                sys_button_set_idx[i] = -1;
                                sys_buton_old_posi[idx, 2] = -1;
                            }
                        }
                    }
                }
            }
        }
        // A slot that was on the move pad is neither released nor switched to another button. The
        // pad stays the candidate, and the bounds test below decides whether it is updated.
        if (use_idx == KEY_DIR_MOVE) {
            use_idx = -1;
            used_idx = KEY_DIR_MOVE;
        }
        {
            // Stores the latest position and forgets the held button. A hit on the pad below sets
            // the held button again.
            sys_buton_old_posi[idx, 0] = one_chk;
            sys_buton_old_posi[idx, 1] = old_chk;
            sys_buton_old_posi[idx, 2] = -1;	//	USED値無効	
        }
        // Releasing the old button happens only for mode != 0. With mode 0 a move only reports
        // hits through in_key_work.
        if (use_idx != -1 && mode != 0) {
            int a = use_idx;

            sys_button_set_move[a, 1, 0] = x;
            sys_button_set_move[a, 1, 1] = y;
            sys_button_set_move[a, 2, 0] = x;
            sys_button_set_move[a, 2, 1] = y;

            switch (sys_key_proc[a]) {
            case 0:
            default: break;
            case 1: key_on_proc_menu(a, SYS_KEY_BUTTON_OFF); break;
            case 2: key_on_proc(a, SYS_KEY_BUTTON_OFF); break;
            case 3: key_on_proc_ana(a, SYS_KEY_BUTTON_OFF); break;
            }
            sys_off_key_buff[sys_key_buff_idx] |= key_idx_flg_tbl[a] | last_sys_key_buff[idx];

            last_sys_key_buff[idx] = 0;
            sys_button_set_idx[a] = -1;
            sys_buton_old_posi[idx, 2] = -1;	//	USED値無効	
        }
        if (used_idx != -1) {
            int a;
            a = used_idx;
            // Re-tests the bounds because used_idx may have been forced to KEY_DIR_MOVE above
            // while the finger is outside the pad.
            if (sys_button_key[a, 0] <= one_chk && one_chk <= (sys_button_key[a, 0] + sys_button_key[a, 2]) && sys_button_key[a, 1] <= old_chk && old_chk <= (sys_button_key[a, 1] + sys_button_key[a, 3])) {

                if (mode != 0) {
                    // A move-type key that has no MOVE assignment yet is handled as a fresh press
                    // by sys_key_button_on, which ends this call.
                    if ((key_idx_flg_tbl[a] & _KEY_DIR_MOVE) != 0) {	//	移動用キー
                        if (sys_button_set_idx[a] == -1 || (sys_button_set_idx[a] & SYS_KEY_BUTTON_MOVE) == 0) {	//	ボタン割り当て無しの場合
                            sys_key_button_on(one_chk, old_chk, mode);
                            return;
                        }
                    }
                    // The key is marked as held: its on flag is set, the slot's last-on flag is
                    // recorded, it is assigned MOVE and its current point (row 2) is updated. Then
                    // the handler runs with the MOVE mode.
                    if ((key_idx_flg_tbl[a] & _KEY_DIR_MOVE) != 0 || (sys_button_set_idx[a] != -1 && (sys_button_set_idx[a] & SYS_KEY_BUTTON_MOVE) != 0)) {
                        //	移動用キーどちらも有効時	
                        sys_on_key_buff[sys_key_buff_idx] |= key_idx_flg_tbl[a];
                        last_sys_key_buff[idx] = key_idx_flg_tbl[a];
                        sys_button_set_idx[a] = SYS_KEY_BUTTON_MOVE;
                        sys_button_set_move[a, 2, 0] = x;
                        sys_button_set_move[a, 2, 1] = y;

                        switch (sys_key_proc[a]) {
                        case 0:
                        default: break;
                        case 1: key_on_proc_menu(a, SYS_KEY_BUTTON_MOVE); break;
                        case 2: key_on_proc(a, SYS_KEY_BUTTON_MOVE); break;
                        case 3: key_on_proc_ana(a, SYS_KEY_BUTTON_MOVE); break;
                        }
                        // Records the held button on the slot. sys_key_button_off falls back to it
                        // when the finger lifts outside every rectangle.
                        sys_buton_old_posi[idx, 2] = a;
                    }
                    return;
                }
                // In mode 0 a hit only ORs the flag into in_key_work, and no handler runs.
                in_key_work |= key_idx_flg_tbl[a];
                return;
            }
        }
        // No button was hit, so only the slot's position is refreshed.
        if (mode != 0) {
            //	USEDで全てに引っかからなかったら	
            sys_buton_old_posi[idx, 0] = one_chk;
            sys_buton_old_posi[idx, 1] = old_chk;
            sys_buton_old_posi[idx, 2] = -1;	//	USED値無効	
        }
    }

    /// <summary>
    /// システム用ボタン処理：OFF処理
    /// </summary>
    /// <param name="x">X.</param>
    /// <param name="y">Y.</param>
    /// <param name="mode">Mode.</param>
    public void sys_key_button_off(int x, int y, int mode)
    {
        int i;
        int one_chk, old_chk;
        int used_idx, old_idx;
        // Same slot lookup and wait check as sys_key_button_move. A lift with no slot, or while a
        // key request is pending, is ignored.
        int idx = touch_posi_idx_chk(x, y, mode);

        if (idx == -1) {
            return;
        }
        if (shared_data.sys_key_req_wait != 0) {
            return;
        }
        one_chk = x;
        old_chk = y;

        // Keeps the lift point on the slot, but only for mode != 0.
        if (mode != 0) {
            sys_buton_old_posi[idx, 0] = one_chk;
            sys_buton_old_posi[idx, 1] = old_chk;
        }

        i = 0;
        used_idx = -1;
        old_idx = -1;
        // The same first-hit rectangle test as in sys_key_button_move. old_idx keeps the index
        // only when the finger lifted directly on a button.
        for (; i < KEY_ALL_WORK_IDX && used_idx == -1; i++) {
            if (sys_button_key[i, 0] != -1 && one_chk >= sys_button_key[i, 0] && one_chk <= (sys_button_key[i, 0] + sys_button_key[i, 2]) && old_chk >= sys_button_key[i, 1] && old_chk <= (sys_button_key[i, 1] + sys_button_key[i, 3])) {
                used_idx = i;
                old_idx = i;
            }
        }
        // If the finger lifted outside every rectangle, the button the slot was holding is
        // released instead, so a drag off a button still lets go of it.
        if (used_idx == -1) {
            used_idx = sys_buton_old_posi[idx, 2];
        }

        // Without any button, buttons near the lift point are released and the method returns.
        if (used_idx == -1) {
            for (i = 0; i < KEY_ALL_WORK_IDX; i++) {
                if (sys_button_key[i, 0] != -1) {
                    int dx, dy;

                    // dx and dy start at 9999 and change only when the finger is beyond an edge. A
                    // button therefore qualifies only when the finger is outside its span on both
                    // axes and within 160 on each. For example, a finger level with a button's
                    // rows is never matched here.
                    dx = 9999; dy = 9999;

                    if (one_chk < sys_button_key[i, 0]) {
                        dx = (int)(sys_button_key[i, 0] - one_chk);
                    }
                    else if (one_chk > (sys_button_key[i, 0] + sys_button_key[i, 2])) {
                        dx = (int)(one_chk - ((int)(sys_button_key[i, 0] + sys_button_key[i, 2])));
                    }
                    if (old_chk < sys_button_key[i, 1]) {
                        dy = (int)(sys_button_key[i, 1] - old_chk);
                    }
                    else if (old_chk > (sys_button_key[i, 1] + sys_button_key[i, 3])) {
                        dy = (int)(old_chk - ((int)(sys_button_key[i, 1] + sys_button_key[i, 3])));
                    }
                    if (dx < 160 && dy < 160) {
                        sys_button_set_move[i, 1, 0] = x;
                        sys_button_set_move[i, 1, 1] = y;
                        sys_button_set_move[i, 2, 0] = x;
                        sys_button_set_move[i, 2, 1] = y;

                        switch (sys_key_proc[i]) {
                        case 0:
                        default: break;
                        case 1: key_on_proc_menu(i, SYS_KEY_BUTTON_OFF); break;
                        case 2: key_on_proc(i, SYS_KEY_BUTTON_OFF); break;
                        case 3: key_on_proc_ana(i, SYS_KEY_BUTTON_OFF); break;
                        }
                        sys_off_key_buff[sys_key_buff_idx] |= key_idx_flg_tbl[i] | last_sys_key_buff[idx];

                        last_sys_key_buff[idx] = 0;
                        sys_button_set_idx[i] = -1;
                        sys_buton_old_posi[idx, 2] = -1;	//	USED値無効	
                    }
                }
            }
            return;
        }

        if (used_idx != -1) {
            i = used_idx;

            if (idx != -1) {
                // Frees the touch slot before the button's release is handled.
                touch_posi_idx_free(idx);
            }

            if (mode != 0) {
                sys_button_set_move[i, 1, 0] = x;
                sys_button_set_move[i, 1, 1] = y;
                sys_button_set_move[i, 2, 0] = x;
                sys_button_set_move[i, 2, 1] = y;

                switch (sys_key_proc[i]) {
                case 0:
                default: break;
                case 1: key_on_proc_menu(i, SYS_KEY_BUTTON_OFF); break;
                case 2: key_on_proc(i, SYS_KEY_BUTTON_OFF); break;
                case 3: key_on_proc_ana(i, SYS_KEY_BUTTON_OFF); break;
                }
                // As in the move path, the off flags include whatever the slot last turned on.
                sys_off_key_buff[sys_key_buff_idx] |= key_idx_flg_tbl[i] | last_sys_key_buff[idx];

                last_sys_key_buff[idx] = 0;
                sys_button_set_idx[i] = -1;
                sys_buton_old_posi[idx, 2] = -1;   //	USED値無効	
                // up_sys_key_buff gets the flag only when the finger lifted on the button itself.
                // A release reached through the held-button fallback does not set it.
                if (old_idx >= 0) {
                    up_sys_key_buff[idx] |= key_idx_flg_tbl[i];
                }
            }
            else {
                // In mode 0 the release is only reported through out_key_work.
                out_key_work |= key_idx_flg_tbl[used_idx];
            }
        }
    }

    /// <summary>
    /// Resets the reference reading (x 9999, init_wait 10), zeroes every angle and strength, sets
    /// the key positions to 9999 and stores the dead zones. It then runs one
    /// sys_katamui_sensor_ctrl pass.
    /// </summary>
    public void sys_katamuki_init(int asobix, int asobiy)
    {
        int i;

        i = 0;
        _sys_katamuki.x = 9999;
        _sys_katamuki.init_wait = 10;
        for (; _sys_katamuki.x == 9999 && i < 5000; i++) {
        }
        _katamuki_key_work.now_degy = _katamuki_key_work.now_degx = _katamuki_key_work.now_degz = 0;
        _katamuki_key_work.base_degy = _katamuki_key_work.base_degx = _katamuki_key_work.base_degz = 0;
        _katamuki_key_work.mv_degy = _katamuki_key_work.mv_degx = _katamuki_key_work.mv_degz = 0;
        _katamuki_key_work._katamuki_key = 0;
        // In sys_katamui_sensor_ctrl, _key_asobix is the threshold for the x-angle offset and
        // _key_asobiy the threshold for the z-angle offset, both in degrees.
        _katamuki_key_work._key_asobix = asobix;
        _katamuki_key_work._key_asobiy = asobiy;
        _katamuki_key_work._katamuki_key_pos.x = _katamuki_key_work._katamuki_key_pos.y = _katamuki_key_work._katamuki_key_pos.z = 9999;
        _katamuki_key_work._katamuki_key_pos_old.x = _katamuki_key_work._katamuki_key_pos_old.y = _katamuki_key_work._katamuki_key_pos_old.z = 9999;
        _katamuki_key_work._katamuki_key_move_spd.x = _katamuki_key_work._katamuki_key_move_spd.y = _katamuki_key_work._katamuki_key_move_spd.z = 0;
        _katamuki_key_work._katamuki_power_right_left = 0;
        _katamuki_key_work._katamuki_power_up_down = 0;
        sys_katamui_sensor_ctrl();
    }

    const float PI = 3.14159265f;	// line_rad_get の角度 (ラジアン) を度にする

    /// <summary>
    /// 傾きの角度を得る
    /// </summary>
    /// <param name="sx">X.</param>
    /// <param name="sy">Y.</param>
    /// <param name="ex">Ex.</param>
    /// <param name="ey">Ey.</param>
    public float line_rad_get(int sx, int sy, int ex, int ey)
    {
        // Mathf.Atan2 takes (y, x), so passing (dx, dy) measures the angle from the +y axis toward
        // +x, in -PI..PI. For example, (0,0) to (1,0) gives PI/2 and (0,0) to (0,1) gives 0.
        sx = ex - sx;
        sy = ey - sy;
        return ((float)Mathf.Atan2(sx, sy));
    }

    /// <summary>
    /// ジャイロデータを角度データに変換してdegxyzに入れてください。
    /// </summary>
    /// <param name="katamuki">Katamuki.</param>
    /// <param name="degxyz">Degxyz.</param>
    public void sys_katamuki_deg_calc(KATAMUKI katamuki, short[] degxyz)
    {
        // Components are scaled by 1000 and truncated to int. For example, 0.7071 becomes 707.
        int sin_x = (int)(katamuki.x * 1000);
        int sin_y = (int)(katamuki.y * 1000);
        int sin_z = (int)(katamuki.z * 1000);
        int xp, yp, zp;

        if (sin_x < 0) {
            xp = -1;
        }
        else {
            xp = 1;
        }
        if (sin_y < 0) {
            yp = -1;
        }
        else {
            yp = 1;
        }
        if (sin_z < 0) {
            zp = -1;
        }
        else {
            zp = 1;
        }
        // The first angle sets x against the length of the xz projection, signed by y. Radians
        // become degrees truncated toward zero, and adding 180 shifts -180..180 to 0..360. The
        // modulo then turns 360 into 0, so the result stays in 0..359.
        degxyz[0] = (short)(line_rad_get(0, 0, sin_x, yp * (int)Mathf.Sqrt(sin_x * sin_x + sin_z * sin_z)) * 180 / PI);
        degxyz[0] += 180;
        while (degxyz[0] < 0) degxyz[0] += 360;
        degxyz[0] %= 360;

        // x against z. For example, x=1000 and z=0 give atan2(1000, 0) = 90 degrees, which becomes
        // 270 after the shift.
        degxyz[1] = (short)(line_rad_get(0, 0, sin_x, sin_z) * 180 / PI);
        degxyz[1] += 180;
        while (degxyz[1] < 0) degxyz[1] += 360;
        degxyz[1] %= 360;

        // z against y, shifted and wrapped the same way.
        degxyz[2] = (short)(line_rad_get(0, 0, sin_z, sin_y) * 180 / PI);
        degxyz[2] += 180;
        while (degxyz[2] < 0) degxyz[2] += 360;
        degxyz[2] %= 360;
    }

    /// <summary>
    /// ジャイロデータを角度データに変換してdegxyzに入れてください。
    /// rev4
    /// </summary>
    /// <param name="katamuki">Katamuki.</param>
    /// <param name="degxyz">Degxyz.</param>
    public void sys_katamuki_deg_calc2(KATAMUKI katamuki, short[] degxyz)
    {
        int sin_x = (int)(katamuki.x * 1000);
        int sin_y = (int)(katamuki.y * 1000);
        int sin_z = (int)(katamuki.z * 1000);
        int xp, yp, zp;

        if (sin_x < 0) {
            xp = -1;
        }
        else {
            xp = 1;
        }
        if (sin_y < 0) {
            yp = -1;
        }
        else {
            yp = 1;
        }
        if (sin_z < 0) {
            zp = -1;
        }
        else {
            zp = 1;
        }
        // Unlike sys_katamuki_deg_calc, the first angle pairs x with y directly instead of with
        // the signed xz length. The other two angles match.
        degxyz[0] = (short)(line_rad_get(0, 0, sin_x, sin_y) * 180 / PI);
        degxyz[0] += 180;
        while (degxyz[0] < 0) degxyz[0] += 360;
        degxyz[0] %= 360;

        degxyz[1] = (short)(line_rad_get(0, 0, sin_x, sin_z) * 180 / PI);
        degxyz[1] += 180;
        while (degxyz[1] < 0) degxyz[1] = 360;
        degxyz[1] %= 360;

        degxyz[2] = (short)(line_rad_get(0, 0, sin_z, sin_y) * 180 / PI);
        degxyz[2] += 180;
        while (degxyz[2] < 0) degxyz[2] += 360;
        degxyz[2] %= 360;
    }

    /// <summary>
    /// ジャイロデータを角度データに変換してdegxyzに入れてください。
    /// rev5
    /// </summary>
    /// <param name="katamuki">Katamuki.</param>
    /// <param name="degxyz">Degxyz.</param>
    public void sys_katamuki_nor_deg_calc(KATAMUKI katamuki, short[] degxyz)
    {
        int sin_x = (int)(katamuki.x * 1000);
        int sin_y = (int)(katamuki.y * 1000);
        int sin_z = (int)(katamuki.z * 1000);
        int xp, yp, zp;

        if (sin_x < 0) {
            xp = -1;
        }
        else {
            xp = 1;
        }
        if (sin_y < 0) {
            yp = -1;
        }
        else {
            yp = 1;
        }
        if (sin_z < 0) {
            zp = -1;
        }
        else {
            zp = 1;
        }
        // Same three angle formulas as sys_katamuki_deg_calc2, each shifted by 180 and wrapped to
        // 0..359.
        degxyz[0] = (short)(line_rad_get(0, 0, sin_x, sin_y) * 180 / PI);
        degxyz[0] += 180;
        while (degxyz[0] < 0) degxyz[0] += 360;
        degxyz[0] %= 360;

        degxyz[1] = (short)(line_rad_get(0, 0, sin_x, sin_z) * 180 / PI);
        degxyz[1] += 180;
        while (degxyz[1] < 0) degxyz[1] += 360;
        degxyz[1] %= 360;

        degxyz[2] = (short)(line_rad_get(0, 0, sin_z, sin_y) * 180 / PI);
        degxyz[2] += 180;
        while (degxyz[2] < 0) degxyz[2] += 360;
        degxyz[2] %= 360;
    }

    /// <summary>
    /// デグリーの差分を計算して戻す
    /// </summary>
    /// <returns>The offset calc.</returns>
    /// <param name="sdeg">Sdeg.</param>
    /// <param name="ddeg">Ddeg.</param>
    public int deg_ofs_calc(int sdeg, int ddeg)
    {
        int ofs, pofs;

        // Returns the shortest signed turn from sdeg to ddeg for inputs in 0..359. For example,
        // (30,10) gives -20, (350,10) gives 20 and (10,350) gives -20. A tie at 180 returns +180,
        // and equal inputs return 0.
        if (sdeg > ddeg) {
            ofs = sdeg - ddeg;
            pofs = 360 - sdeg + ddeg;
            if (ofs < pofs) {
                return -ofs;
            }
            else {
                return pofs;
            }
        }
        // With sdeg <= ddeg, ofs is the turn going down through 0 and pofs is the direct turn up.
        ofs = sdeg + (360 - ddeg);
        pofs = ddeg - sdeg;
        if (ofs < pofs) {
            return -ofs;
        }
        else {
            return pofs;
        }
    }

    /// <summary>
    /// デグリーの差分を計算して戻す
    /// 絶対値
    /// </summary>
    /// <returns>The deg offset calc.</returns>
    /// <param name="sdeg">Sdeg.</param>
    /// <param name="ddeg">Ddeg.</param>
    public int abs_deg_ofs_calc(int sdeg, int ddeg)
    {
        int ofs, pofs;
        // Same two candidate distances as deg_ofs_calc, but the smaller one comes back without a
        // sign. For example, (350,10) gives 20.
        if (sdeg > ddeg) {
            ofs = sdeg - ddeg;
            pofs = 360 - sdeg + ddeg;
            if (ofs < pofs) {
                if (ofs < 0) return -ofs;
                return ofs;
            }
            else {
                if (pofs < 0) return -pofs;
                return pofs;
            }
        }
        ofs = sdeg + (360 - ddeg);
        pofs = ddeg - sdeg;
        if (ofs < pofs) {
            if (ofs < 0) return -ofs;
            return ofs;
        }
        else {
            if (pofs < 0) return -pofs;
            return pofs;
        }
    }

    /// <summary>
    /// sys_katamuki_sensor_ctrlの為の基準値セット
    /// 開始時にセンサーの基準点を設定するようにして下さい
    /// </summary>
    public void sys_katamuki_deg_init()
    {
        // Clearing sensor_data_in stops tilt processing until data arrives again. The 9999 marker
        // and init_wait 10 then make the following sys_katamui_sensor_ctrl calls re-capture the
        // base.
        sensor_data_in = 0;

        _sys_katamuki.x = 9999;
        _sys_katamuki.init_wait = 10;
    }

    /// <summary>
    /// キー操作状況を戻します　0以外でセンサー基準設定中で操作不可を表します
    /// </summary>
    public int sys_katamui_sensor_init_chk()
    {
        // init_wait counts down once per sys_katamui_sensor_ctrl call, so this stays 1 until the
        // base capture has finished.
        if (_sys_katamuki.init_wait > 0) {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// センサーチェック
    /// </summary>
    /// <returns>The sensor deg.</returns>
    /// <param name="degx">Degx.</param>
    /// <param name="degy">Degy.</param>
    /// <param name="degz">Degz.</param>
    public int chk_sensor_deg(int degx, int degy, int degz)
    {
        // Returns 1 only when all three hold: degx is within 90 of 0 (<=90 or >=270), degy is <=
        // KEY_DIR_31 or >= 295, and degz is between KEY_DIR_16 and 70.
        if (degx <= 90 || degx >= 270) {
            if (degy <= KEY_DIR_31 || degy >= 295) {
                if (degz >= KEY_DIR_16 && degz <= 70) {
                    return 1;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// キーデータ生成
    /// </summary>
    public void sys_katamui_sensor_ctrl()
    {
        short[] deg = new short[3];

        // The key is cleared first so that an early return leaves no stale bits.
        _katamuki_key_work._katamuki_key = 0;
        if (sensor_data_in == 0) {
            return;
        }

        // While no reference exists or init_wait is still counting, the current reading becomes
        // the reference. Base, now and mv all take its angles, and nor takes the deg_calc2 angles.
        // The last capture before init_wait reaches 0 is the base that is kept.
        if (_sys_katamuki.x == 9999 || _sys_katamuki.init_wait > 0) {
            _sys_katamuki = _sys_now_katamuki;
            sys_katamuki_deg_calc(_sys_katamuki, deg);

            _katamuki_key_work.base_degx = deg[0];
            _katamuki_key_work.base_degy = deg[1];
            _katamuki_key_work.base_degz = deg[2];

            sys_katamuki_deg_calc(_sys_now_katamuki, deg);
            _katamuki_key_work.now_degx = deg[0];
            _katamuki_key_work.now_degy = deg[1];
            _katamuki_key_work.now_degz = deg[2];

            _katamuki_key_work.mv_degx = _katamuki_key_work.now_degx;
            _katamuki_key_work.mv_degy = _katamuki_key_work.now_degy;
            _katamuki_key_work.mv_degz = _katamuki_key_work.now_degz;

            sys_katamuki_deg_calc2(_sys_now_katamuki, deg);
            _katamuki_key_work.nor_degx = deg[0];
            _katamuki_key_work.nor_degy = deg[1];
            _katamuki_key_work.nor_degz = deg[2];

            if (chk_sensor_deg(_katamuki_key_work.nor_degx, _katamuki_key_work.nor_degy, _katamuki_key_work.nor_degz) != 0) {
                //	ほぼ横向き時
            }
        } // if start

        // No key bits are made on a call that counts init_wait down. Keys start on the first call
        // after it reaches 0.
        if (_sys_katamuki.init_wait > 0) {
            _sys_katamuki.init_wait--;
        }
        else if (_sys_katamuki.x != 9999) {
            sys_katamuki_deg_calc(_sys_now_katamuki, deg);
            _katamuki_key_work.now_degx = deg[0];
            _katamuki_key_work.now_degy = deg[1];
            _katamuki_key_work.now_degz = deg[2];

            int ofs_x;
            int ofs_y;
            int ofs_z;
            // Each offset is the shortest signed turn from the current angle back to the base, in
            // degrees, so its sign shows the tilt direction.
            int abs_x = ofs_x = this.deg_ofs_calc(this._katamuki_key_work.now_degx, this._katamuki_key_work.base_degx);
            int abs_y = ofs_y = this.deg_ofs_calc(this._katamuki_key_work.now_degy, this._katamuki_key_work.base_degy);
            int abs_z = ofs_z = this.deg_ofs_calc(this._katamuki_key_work.now_degz, this._katamuki_key_work.base_degz);
            if (abs_x < 0) {
                abs_x *= -1;
            }
            if (abs_y < 0) {
                abs_y *= -1;
            }
            if (abs_z < 0) {
                abs_z *= -1;
            }
            this._katamuki_key_work._katamuki_key = 0L;
            // Tilt about z past _key_asobiy sets bit 1 for a negative offset and bit 8 otherwise,
            // and its size goes into _katamuki_power_up_down. The strength values keep their last
            // setting on calls below the dead zone.
            if (abs_z >= (int)this._katamuki_key_work._key_asobiy) {
                if (ofs_z < 0) {
                    this._katamuki_key_work._katamuki_key |= 1L;
                }
                else {
                    this._katamuki_key_work._katamuki_key |= 8L;
                }
                if (ofs_z < 0) {
                    this._katamuki_key_work._katamuki_key |= 1L;
                }
                else {
                    this._katamuki_key_work._katamuki_key |= 8L;
                }
                this._katamuki_key_work._katamuki_power_up_down = (short)abs_z;
            }
            int asobix = this._katamuki_key_work._key_asobix;
            // Mask 9 is bits 1 and 8. While an up or down bit is set, the x dead zone grows to
            // asobix*120/100 in integer math, so 20 becomes 24. This makes diagonals harder to
            // trigger by accident.
            if ((this._katamuki_key_work._katamuki_key & 9L) != 0L) {
                asobix = (int)(this._katamuki_key_work._key_asobix * 0x78 / 100);
            }
            // Tilt about x past the dead zone sets bit 128 for a negative offset and bit 0x40
            // otherwise, and its size goes into _katamuki_power_right_left.
            if (abs_x >= asobix) {
                if (ofs_x < 0) {
                    this._katamuki_key_work._katamuki_key |= 128L;
                }
                else {
                    this._katamuki_key_work._katamuki_key |= 0x40L;
                }
                this._katamuki_key_work._katamuki_power_right_left = (short)abs_x;
            }
        }
        else {
            // Reached when init_wait is 0 but no reference has been captured, so no key is
            // produced.
            _katamuki_key_work._katamuki_key = 0;
        }

    }

    /// <summary>
    /// 通常時ON処理イベント
    /// </summary>
    /// <param name="key_idx">Key index.</param>
    /// <param name="key_mode">Key mode.</param>
    public void key_on_proc(int key_idx, int key_mode)
    {
        int ana_flg;
        int ana_idx = 0;

        // The message is cleared on every call, whatever the mode.
        gameWork.msg = string.Empty;

        ana_flg = 0;
        switch (key_mode) {
        case (int)_KEY_DIR_SOFT1:		//ソフトキーモード
            // Only keys in the KEY_DIR_ANA_ALL..KEY_DIR_ANA_ALL4 range are analog, and ana_idx is
            // their offset from the first one. In this method the OFF and SELECT modes do nothing
            // further.
            if (key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4) {
                ana_flg = 1;		//アナログON
                ana_idx = key_idx - KEY_DIR_ANA_ALL;
            }
            break;
        case SYS_KEY_BUTTON_OFF:
            break;
        case (int)_KEY_DIR_SELECT:
            break;
        case SYS_KEY_BUTTON_MOVE:	//通常時
            if (key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4) {
                ana_flg = 1;		//アナログON
                ana_idx = key_idx - KEY_DIR_ANA_ALL;
            }
            break;
        default: break;
        }

        if (ana_flg != 0) {
            // The analog gauge takes the button's current touch point, row 2 of
            // sys_button_set_move, which the move and release paths refresh before calling here.
            shared_data.analog_gage_x_w[ana_idx] = sys_button_set_move[key_idx, 2, 0];
            shared_data.analog_gage_y_w[ana_idx] = sys_button_set_move[key_idx, 2, 1];
        }
    }

    /// <summary>
    /// メニュー時ON
    /// </summary>
    /// <param name="key_idx">Key index.</param>
    /// <param name="key_mode">Key mode.</param>
    public void key_on_proc_menu(int key_idx, int key_mode)
    {

    }

    /// <summary>
    ///  アナログ時ON
    /// </summary>
    /// <param name="key_idx">Key index.</param>
    /// <param name="key_mode">Key mode.</param>
    public void key_on_proc_ana(int key_idx, int key_mode)
    {
        int n;
        int aws;
        int deg;

        //	ANALOG処理	
        n = 0;
        aws = 0;

        // Soft-key mode reads touch row 0 and MOVE reads row 2. OFF and SELECT clear the analog
        // direction state and leave n at 0, so no direction is computed.
        switch (key_mode) {
        case (int)_KEY_DIR_SOFT1:		//ソフトキーモード
            n = 1;
            aws = 0;
            break;
        case SYS_KEY_BUTTON_OFF:
        case (int)_KEY_DIR_SELECT:
            shared_data.analog_key_dir_flg = 0;
            shared_data.analog_key_dir_flg_old = 0;
            shared_data.analog_key_dir_idx_old = 0;
            break;
        case SYS_KEY_BUTTON_MOVE:	//通常時
            n = 2;
            aws = 2;
            break;
        default: break;
        }

        if (n != 0) {
            int ofs_x, ofs_y;
            int dis;

            // Pad centre from sys_button_key columns 4 to 9. For example, column 4 = 100, column 6
            // = 200 and column 8 = 20 give 100 - 20 + 220/2 = 190.
            ofs_x = (int)(sys_button_key[key_idx, 4] - sys_button_key[key_idx, 8] + (sys_button_key[key_idx, 6] + sys_button_key[key_idx, 8]) / 2);
            ofs_y = (int)(sys_button_key[key_idx, 5] - sys_button_key[key_idx, 9] + (sys_button_key[key_idx, 7] + sys_button_key[key_idx, 9]) / 2);
            {
                int dx, dy;
                dx = sys_button_set_move[key_idx, aws, 0] - ofs_x; if (dx < 0) dx *= -1;
                dy = sys_button_set_move[key_idx, aws, 1] - ofs_y; if (dy < 0) dy *= -1;
                dis = (int)Mathf.Sqrt(dx * dx + dy * dy);
            }

            // Only a finger within column 6 of the centre, by straight-line distance, makes a
            // direction. Anything farther clears the direction in the else branch.
            if (dis >= 0 && dis <= sys_button_key[key_idx, 6]) {
                int deg_idx;
                long tmps;
                int di_div = 8;

                // Inside the dead zone (KEY_DIR_6 when japan, else KEY_DIR_8) the previous
                // direction is published once and old_key is cleared. A second call inside the
                // dead zone therefore publishes 0.
                dis = get_distance(ofs_x, ofs_y, sys_button_set_move[key_idx, aws, 0], sys_button_set_move[key_idx, aws, 1]);
                if (japan) {
                    if (dis < KEY_DIR_6) {
                        shared_data.analog_key_dir_flg = old_key;
                        shared_data.analog_key_dir_flg_old = old_key;
                        old_key = 0;
                        return;
                    }
                }
                else {
                    if (dis < KEY_DIR_8) {
                        shared_data.analog_key_dir_flg = old_key;
                        shared_data.analog_key_dir_flg_old = old_key;
                        old_key = 0;
                        return;
                    }
                }

                // The raw angle from search_deg4096 is kept in key_deg, and the distance is
                // reported as a fixed 1000.
                deg = search_deg4096(ofs_x, ofs_y, sys_button_set_move[key_idx, aws, 0], sys_button_set_move[key_idx, aws, 1]);
                shared_data.key_deg = deg;
                gameWork.key_dis = 1000;
                tmps = 0L;
                if (di_div == 4) {
                    deg += 4096 / di_div / 2;
                    for (; deg < 0; deg += 4096) {
                    }
                    for (; deg >= 4096; deg -= 4096) {
                    }
                    deg_idx = deg % (4096 / di_div);
                    deg /= (4096 / di_div);
                    if (di_div == 4) deg *= 2;
                    switch (deg) {
                    case 0: tmps |= (1L << 6); break;//	D_DOWN		
                    case 1: tmps |= (1 << 6) | (1 << 3); break;//	D_RIGHTDOWN	
                    case 2: tmps |= (1L << 3); break;//	D_RIGHT		
                    case 3: tmps |= (1 << 7) | (1 << 3); break;//	R_UPRIGHT	
                    case 4: tmps |= (1L << 7); break;//	R_UP		
                    case 5: tmps |= (1 << 7) | (1 << 0); break;//	R_UPLEFT	
                    case 6: tmps |= (1L << 0); break;//	R_LEFT		
                    case 7: tmps |= (1 << 6) | (1 << 0); break;//	D_LEFTDOWN	
                    }
                }
                else {
                    // Both widths are E_DIR_8DIR, so all eight sectors are 512 units wide.
                    int d8 = E_DIR_8DIR;
                    int d4 = E_DIR_8DIR;
                    // Shifts the angle by half of E_DIR_8DIR before the sector compares. The
                    // result bits are 6 down, 3 right, 7 up and 0 left, and diagonals combine two
                    // of them.
                    deg += (d4 / 2);
                    // Example: a raw angle of 4000 becomes 4256 after the shift, which wraps to
                    // 160 and falls below 512, giving down. A raw angle of 600 becomes 856, which
                    // is between 512 and 1024, giving down plus right.
                    for (; deg < 0; deg += 4096) {
                    }
                    for (; deg >= 4096; deg -= 4096) {
                    }
                    if (deg < d4) tmps |= (1L << 6);//	D_DOWN		
                    else if (deg < (d4 + d8)) tmps |= (1 << 6) | (1 << 3);//	D_RIGHTDOWN	
                    else if (deg < (d4 + d8 + d4)) tmps |= (1L << 3);//	D_RIGHT		
                    else if (deg < (d4 + d8 + d4 + d8)) tmps |= (1 << 7) | (1 << 3);//	R_UPRIGHT	
                    else if (deg < (d4 + d8 + d4 + d8 + d4)) tmps |= (1L << 7);//	R_UP		
                    else if (deg < (d4 + d8 + d4 + d8 + d4 + d8)) tmps |= (1 << 7) | (1 << 0);//	R_UPLEFT	
                    else if (deg < (d4 + d8 + d4 + d8 + d4 + d8 + d4)) tmps |= (1L << 0);//	R_LEFT		
                    else tmps |= (1 << 6) | (1 << 0);//	D_LEFTDOWN	
                }
                // On this eight-way path, analog_key_dir_idx_old gets the shifted, wrapped angle
                // in 0..4095, not a sector number.
                old_key = tmps;
                shared_data.analog_key_dir_flg = tmps;
                shared_data.analog_key_dir_flg_old = tmps;
                shared_data.analog_key_dir_idx_old = (int)deg;
            }
            else {
                if (shared_data.analog_key_dir_idx_old != -1) {
                    shared_data.analog_key_dir_flg = shared_data.analog_key_dir_flg_old;
                }
                // Leaving the pad radius clears the stored direction and marks
                // analog_key_dir_idx_old as -1.
                old_key = 0;
                shared_data.analog_key_dir_idx_old = -1;
                shared_data.analog_key_dir_flg = 0;
                shared_data.analog_key_dir_flg_old = 0;
            }
        }
    }

    /// <summary>
    /// 前回値検出
    /// </summary>
    /// <param name="sx">X.</param>
    /// <param name="sy">Y.</param>
    /// <param name="ex">Ex.</param>
    /// <param name="ey">Ey.</param>
    private int last_move_chk(int sx, int sy, int ex, int ey)
    {
        int i, idx = 0;
        // A slot is checked only when old_mv_x marks it as in use. Its position in old_mv_x2 and
        // old_mv_y2 must lie inside [sx,ex) x [sy,ey), with left and top inclusive and right and
        // bottom exclusive. The result is 1 on the first such slot and 0 otherwise.
        for (i = 0; i < 3; i++) {
            if (old_mv_x[i] != -1) {
                if (sx <= old_mv_x2[i] && ex > old_mv_x2[i] && sy <= old_mv_y2[i] && ey > old_mv_y2[i]) {
                    return 1;
                }
            }
        }
        return idx;
    }

    /// <summary>
    /// タッチ値のアドレス取得
    /// </summary>
    /// <returns>The pointer identifier.</returns>
    /// <param name="x">X.</param>
    /// <param name="y">Y.</param>
    /// <param name="ofs">Offs.</param>
    /// <param name="ofs_add">Offs add.</param>
    private int getPointerId(int x, int y, int ofs, int ofs_add)
    {
        // A touch at exactly (0,0) gets no slot.
        if (x == 0 && y == 0) return -1;

        int i, dx, dy, ofs2, bad_sa = 9999, set_idx = -1, free_idx = -1;

        ofs2 = ofs + ofs_add;

        // A slot within ofs+ofs_add on both axes is returned at once. Otherwise the nearest slot
        // by dx+dy is remembered. For example, ofs 10 and ofs_add 5 match a slot at (100,100) for
        // a touch at (110,112). Sums of 9999 or more are never chosen.
        for (i = 0; i < 3; i++) {
            if (old_mv_x[i] == -1) {
                if (free_idx == -1) free_idx = i;
                continue;
            }
            dx = old_mv_x[i] - x; if (dx < 0) dx *= -1;
            dy = old_mv_y[i] - y; if (dy < 0) dy *= -1;
            if (dx <= ofs2 && dy <= ofs2) {
                return i;
            }
            else {
                int sa;

                sa = dx + dy;
                if (bad_sa > sa) {
                    set_idx = i;
                    bad_sa = sa;
                }
            }
        }
        // With ofs 0 only an existing slot is returned, or -1 if every slot is free. Otherwise the
        // first free slot is preferred, falling back to the nearest one when all three are in use.
        if (ofs == 0) return set_idx;
        if (free_idx == -1) return set_idx;
        return free_idx;
    }

    /// <summary>
    /// シンクロ時に各コールされていたゲームに毎フレに関係する処理配置
    /// 追加
    /// </summary>
    private void sys_touch_ctrl()
    {
        int i;

        old_ev_time++;  //	検出できたら１で駆動
        key_up_down_flg = 0;
        key_ctrl_move_flg = 1;

        // Double buffer: this frame replays the bank that was current, and the other bank's counts
        // are cleared before events are read.
        sys_touch_now_idx = sys_touch_swap;
        sys_touch_swap = (sys_touch_swap + 1) & 1;
        sys_touch_on_cnt[sys_touch_swap] = 0;
        sys_touch_off_cnt[sys_touch_swap] = 0;

        // Per-frame mode-0 hit and release flags start empty.
        in_key_work = out_key_work = 0;
        key_reset_buff_idx = 0;

        // Events are replayed in recorded order with mode 1, so each on, move and off runs its
        // full handler path.
        for (i = 0; i < sys_touch_on_cnt[sys_touch_now_idx]; i++) {
            if (sys_touch_on_buff[sys_touch_now_idx, i, 0] == 0) {
                sys_key_button_on(sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
            }
            else if (sys_touch_on_buff[sys_touch_now_idx, i, 0] == 1) {
                sys_key_button_move(sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
            }
            else if (sys_touch_on_buff[sys_touch_now_idx, i, 0] == 2) {
                sys_key_button_off(sys_touch_on_buff[sys_touch_now_idx, i, 1], sys_touch_on_buff[sys_touch_now_idx, i, 2], 1);
            }
        }   //	for

        // When the move pad is configured, analog direction state is cleared if no tracked finger
        // lies inside its rectangle (columns 4 to 7 as x, y, width, height) while a direction is
        // still set. Both entries of sys_on_key_buff are zeroed as well.
        if (sys_button_key[KEY_DIR_MOVE, 4] != -1) {
            int x, y, ex, ey;

            x = (int)(sys_button_key[KEY_DIR_MOVE, 4]);
            y = (int)(sys_button_key[KEY_DIR_MOVE, 5]);
            ex = x + (int)(sys_button_key[KEY_DIR_MOVE, 6]);
            ey = y + (int)(sys_button_key[KEY_DIR_MOVE, 7]);
            int mpp = last_move_chk(x, y, ex, ey);

            if (mpp == -1 || (mpp == 0 && shared_data.analog_key_dir_flg != 0)) {
                shared_data.analog_key_dir_flg = 0;
                shared_data.analog_key_dir_flg_old = 0;
                shared_data.analog_key_dir_idx_old = 0;
                for (i = 0; i < 2; i++) {
                    sys_on_key_buff[i] = 0;
                }
            }
        }

        key_ctrl_move_flg = 0;
    }

    /// <summary>
    /// Zeroed at the start of every sys_touch_ctrl call.
    /// </summary>
    public static int key_up_down_flg;
};
