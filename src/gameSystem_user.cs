/*ユーザー関数郡*/
using System;
using System.Collections.Generic;
using System.IO;                //ディレクトリやファイル操作用
using System.Reflection;        //デリゲート用
using UnityEngine;
using UnityEngine.UI;           //Text
using System.Linq;              //all true
using System.Text.RegularExpressions;   //正規表現
using UnityEngine.SceneManagement;      //シーン遷移

public partial class gameSystem{

    // 付与効果 1..21 のアイコン ([番号 - 1])
    int[] para_icon_tbl = new int[21];

    /*◆ユーザー側で作った関数群◆*/
    /*武器*/
    //武器を所持リストに追加する関数
    //mode：追加する武器を作る（0）①武器アイテム化必要。　②レベル、経験値、武器スロットのパラメーターが追加されるよ
    //item：より対応する武器アイテム
    //para：① レベル　② 現経験値　③ 素材スロット１　現在（未確定）の武器攻撃力  ④ 武器スロット１　名前ナンバー
    //para:   ⑤ 素材スロット２　⑥ 武器スロット２　
    //para:   ⑦ 素材スロット３　⑧ 武器スロット３
    //para:   ⑨ 素材スロット４　⑩ 武器スロット４
    int add_have_wep_item(GameLib app, int item, int mode, params System.Int16[] para)
    {
        // Stays -1 unless an entry is actually written, so a full list, a missing free list
        // position or a missing free record all give a negative result.
        int list_idx = -1; //事前に潰れかけてた
        // Eight 16-bit words form one weapon record. The packed values below are copied into the
        // shared record area as one block.
        System.Int16[] para_work = new System.Int16[8];

        // Only mode 0 creates a new record, so the work area check runs only before a new record
        // is taken.
        if (mode == 0)
        {
            wep_work_err_chk(app);
        }

        //武器を追加出来るなら追加
        if (get_have_wep_num(app) + 1 <= get_now_wep_have_max(app))
        {
            //空いている所持リストの場所に
            int list_empty_top = get_have_wep_list_top(app);

            // Mode 0 builds a new record and links it to the list. Any other mode only links a
            // record whose number is already packed into the upper half of item.
            if (mode == 0)
            {
                int item_work_1;
                int item_work_2;
                int dat_idx;

                item_work_1 = item & 0xffff;
                // A negative result means no free record is left; the weapon is then not added and
                // -1 is returned.
                dat_idx = get_empty_wep_work(app);

                if (dat_idx >= 0 && list_empty_top >= 0)
                {
                    // All eight words start at zero, so any value not passed in para stays zero in
                    // the stored record.
                    para_work[0] = (System.Int16)(0x0000);
                    para_work[1] = (System.Int16)(0x0000);
                    para_work[2] = (System.Int16)(0x0000);
                    para_work[3] = (System.Int16)(0x0000);
                    para_work[4] = (System.Int16)(0x0000);
                    para_work[5] = (System.Int16)(0x0000);
                    para_work[6] = (System.Int16)(0x0000);
                    para_work[7] = (System.Int16)(0x0000);

                    // Values are read in groups, and each group is taken only when the array is
                    // long enough. Example: a call with three values stores para[0], para[1] and
                    // para[2], and leaves words 3, 4, 5 and 7 at zero.
                    if (para.Length > 0)
                    {
                        // Only the low 12 bits of the first value are kept, so 0x1234 is stored as
                        // 0x234.
                        para_work[1] = (System.Int16)(para[0] & 0xfff);

                        if (para.Length > 2)
                        {
                            // para[2] goes to the high byte of word 2, and para[1] goes to the
                            // high byte of word 6. Each is cut to 8 bits first.
                            para_work[2] = (System.Int16)((0xff & para[2]) << 8);
                            para_work[6] = (System.Int16)((0xff & para[1]) << 8);
                        }

                        if (para.Length > 4)
                        {
                            para_work[3] = (System.Int16)((0xff & para[4]) << 8);
                            // para[3] is OR-ed into the low part of word 6, next to para[1] in the
                            // high byte.
                            para_work[6] |= (System.SByte)(0xff & para[3]);
                        }

                        if (para.Length > 6)
                        {
                            para_work[4] = (System.Int16)((0xff & para[6]) << 8);
                            // para[6] and para[5] fill the high bytes of words 4 and 7, in the
                            // same layout as the second slot group.
                            para_work[7] = (System.Int16)((0xff & para[5]) << 8);
                        }

                        if (para.Length > 8)
                        {
                            para_work[5] = (System.Int16)((0xff & para[8]) << 8);
                            // para[7] shares word 7 with para[5], in the same way that para[3]
                            // shares word 6.
                            para_work[7] |= (System.SByte)(0xff & para[7]);
                        }
                    }

                    // Record n occupies words 1850+n*8 to 1857+n*8. Example: dat_idx 2 writes
                    // words 1866 to 1873.
                    Array.Copy(para_work, 0, app.scr_hensu, 1850 + dat_idx * 8, para_work.Length);
                    // The list stores a 1-based record number, so 0 in the high byte cannot name a
                    // real record. The delete functions subtract 1 again when they decode it.
                    dat_idx++;

                    item_work_2 = dat_idx; //武器管理の配列の番地
                    // Packs one list entry: the high byte holds the record number and the low byte
                    // holds the item number minus 0x64. Example: item 0x65 with record 3 gives
                    // 0x0301. wep_list_set adds 0x64 back to look up the item table.
                    app.scr_hensu[1700 + list_empty_top] = (System.Int16)(((item_work_2 & 0xff) << 8) | ((item_work_1 - 0x64) & 0xff));

                    // The caller receives the list position that was filled, not the record
                    // number.
                    list_idx = list_empty_top;
                }
            }
            else
            {
                int item_work_1;
                int item_work_2;

                item_work_1 = item & 0xffff;
                // In this mode the upper 16 bits of item are used as the already 1-based record
                // number, and they go into the entry without conversion.
                item_work_2 = (item >> 16) & 0xffff; //武器管理の配列の番地

                // Same packing as in mode 0, but no new record is written here.
                app.scr_hensu[1700 + list_empty_top] = (System.Int16)(((item_work_2 & 0xff) << 8) | ((item_work_1 - 0x64) & 0xff));

                list_idx = list_empty_top;
            }
        }

        return list_idx;
    }

    //武器をリストから削除して実質上武器を販売する関数
    void del_have_wep_item(GameLib app, int list_idx, int mode)
    {
        // Negative positions and entries already marked -1 are ignored, so deleting twice does
        // nothing.
        if (list_idx >= 0 && app.scr_hensu[1700 + list_idx] != -1)
        {
            int i, j;
            int work;

            if (mode == 0)
            {
                // Converts the 1-based record number in the high byte back into a word offset.
                // Example: high byte 3 gives (3-1)*8 = 16.
                int wep_data_idx = ((app.scr_hensu[1700 + list_idx] >> 8 & 0xff) - 1) * 8;

                // 1200 words hold 150 records of 8 words. A high byte of 0 gives -8 and is skipped
                // here.
                if (wep_data_idx >= 0 && wep_data_idx < 1200)
                {
                    // A first word of -1 marks the record as free. The other seven words are
                    // zeroed so no slot values are left behind.
                    app.scr_hensu[1850 + wep_data_idx] = -1;

                    for (j = 1; j < 8; j++)
                    {
                        app.scr_hensu[1850 + wep_data_idx + j] = 0;
                    }
                }
            }

            // The list entry is marked empty whether or not a record was cleared. Any mode other
            // than 0 therefore only unlinks the weapon.
            app.scr_hensu[1700 + list_idx] = -1;

            // Pulls later entries forward into each empty position and keeps their order. Example:
            // A,-1,B,-1,C becomes A,B,C,-1,-1. The scan starts at the deleted position, so entries
            // before it are not touched.
            for (i = list_idx; i < 150; i++ )
            {
                if (app.scr_hensu[1700 + i] == -1)
                {
                    for (j = i + 1; j < 150; j++)
                    {
                        if (app.scr_hensu[1700 + j] != -1)
                        {
                            work = app.scr_hensu[1700 + i];
                            app.scr_hensu[1700 + i] = app.scr_hensu[1700 + j];
                            app.scr_hensu[1700 + j] = (System.Int16)work;

                            break;
                        }
                    }
                }
            }
        }
    }

    //武器をリストから削除して実質上武器を販売する関数
    //mode:0 = 武器データ初期化したけりゃ初期化するよの
    void del_have_wep_item_list(GameLib app, int list_idx, int mode)
    {
        int i, j;
        int work;

        // Mode 0 deletes a single entry and leaves a gap in the list. Any other mode deletes
        // nothing and only packs the whole list, so several entries can be deleted before one
        // packing pass.
        if (mode == 0)
        {
            // Same guard as del_have_wep_item: negative positions and empty entries are ignored.
            if (list_idx >= 0 && app.scr_hensu[1700 + list_idx] != -1)
            {
                // Decodes the 1-based record number from the high byte into a word offset into the
                // record area.
                int wep_data_idx = ((app.scr_hensu[1700 + list_idx] >> 8 & 0xff) - 1) * 8;

                if (wep_data_idx >= 0 && wep_data_idx < 1200)
                {
                    app.scr_hensu[1850 + wep_data_idx] = -1;

                    for (j = 1; j < 8; j++)
                    {
                        app.scr_hensu[1850 + wep_data_idx + j] = 0;
                    }
                }

                app.scr_hensu[1700 + list_idx] = -1;
            }
        }
        else
        {
            // Unlike del_have_wep_item, this pass starts at position 0, so gaps anywhere in the
            // list are closed.
            for (i = 0; i < 150; i++ )
            {
                if (app.scr_hensu[1700 + i] == -1)
                {
                    for (j = i + 1; j < 150; j++)
                    {
                        if (app.scr_hensu[1700 + j] != -1)
                        {
                            work = app.scr_hensu[1700 + i];
                            app.scr_hensu[1700 + i] = app.scr_hensu[1700 + j];
                            app.scr_hensu[1700 + j] = (System.Int16)work;

                            break;
                        }
                    }
                }
            }
        }
    }


    //武器の説明文描画
    void wep_option_draw(GameLib app, int x, int y, int param_idx, int mode)
    {
        int i, j;
        // Stays 0 throughout, so its subtractions do not move anything.
        int mover = 0;
        int slot_idx;
        // Horizontal distance between the four slots, chosen by mode. Example: in mode 3, slot 2
        // is drawn 2*0x78 = 240 pixels right of slot 0.
        int[] slot_mode = { 78, (175), (175), (0x78), (0x4e) };
        string str;
        int draw_lim = 0;

        //アイコンを描く
        for (i = 0; i < 4; i++)
        {
            // Parameters 10 to 13 hold the slot types, and parameters 2 to 5 hold the matching
            // percentage values.
            slot_idx = get_wep_param(app, param_idx, 10 + i);

            // Drawing stops at the first slot whose type is 0 or less, except in mode 2. Mode 2
            // keeps going so it can label empty slots.
            if ( mode == 2 || slot_idx > 0  )
            {
                // A slot type equal to KEY_DIR_7 also ends the drawing, in every mode.
                if (slot_idx != KEY_DIR_7)
                {
                    if (mode == 1)
                    {
                        __setColor(app, 0x00ffffff);
                        setShadowColor(app, 0x00000000);

                        // Cap used to limit the bonus shown. It is 100 by default and KEY_DIR_11
                        // for slot types 11 and 0x13.
                        int now_level;
                        now_level = 100;

                        if (slot_idx == 11 || slot_idx == 0x13)
                        {
                            now_level = KEY_DIR_11;
                        }

                        if (japan)
                        {
                            str = string.Format("スロット{0}", get_str_large_num( app, i + 1, 1  ));
                        }
                        else
                        {
                            str = string.Format("Slot {0}", get_str_large_num(app, i + 1, 1));
                        }

                        drawString_sub(app, str, x + 60 + i * slot_mode[mode], y + 13, 0x09);
                        // Slot types are 1-based, and para_icon_tbl is indexed by type minus 1.
                        draw_ptn_sub(app, para_icon_tbl[slot_idx - 1], x + i * slot_mode[mode], y + 41, 100, 100, 0);

                        draw_lim = get_wep_param(app, param_idx, 2 + i);

                        draw_kazu_str_sub(app, draw_lim, 1, x + 138 - 50 - 15 - mover + i * slot_mode[mode], y + 50 + 2, 1, 8, 0x10);
                        drawString_sub(app, "％", x + 138 - 47 + 2 - mover + i * slot_mode[mode], y + 50 + 2, 0x08);

                        __setColor(app, 0x0000ffff);

                        // The extra value from slot_param_lv is drawn only if the current value is
                        // still under the cap. It is shortened so the two values together do not
                        // go past the cap. Example: with cap 100, current 90 and bonus 20, "+10"
                        // is shown; with bonus 5, "+5" is shown.
                        if (app.slot_param_lv[i] > 0 && draw_lim < now_level)
                        {
                            if (app.slot_param_lv[i] + draw_lim > now_level)
                            {
                                draw_lim = now_level - draw_lim;
                            }
                            else
                            {
                                draw_lim = app.slot_param_lv[i];
                            }

                            if (japan)
                            {
                                drawString_sub(app, "＋", x + 138 - 47 + 21 - mover + i * slot_mode[mode], y + 50 + 2, 0x08);
                                draw_kazu_str_sub(app, draw_lim, 1, x + 138 - 47 + 53 - mover + i * slot_mode[mode], y + 50 + 2, 1, 8, 0x10);
                            }
                            else
                            {
                                drawString_sub(app, "+", x + 138 - 47 + 21 - mover + i * slot_mode[mode], y + 50 + 2, 0x08);
                                draw_kazu_str_sub(app, draw_lim, 1, x + 138 - 47 + 53 - mover + i * slot_mode[mode], y + 50 + 2, 1, 8, 0x10);
                            }
                        }
                    }
                    else if (mode == 2)
                    {
                        __setColor(app, 0x00ffffff);
                        setShadowColor(app, 0x00000000);

                       
                        if (japan)
                        {
                            str = string.Format("スロット{0}", get_str_large_num(app, i + 1, 1));
                            drawString_sub(app, str, x + 111 + i * slot_mode[mode], y + 13, 0x09);
                        }
                        else
                        {
                            str = string.Format("+", get_str_large_num(app, i + 1, 1));
                            drawString_sub(app, str, x + 111 + i * slot_mode[mode], y + 13, 0x09);
                        }
                        

                        // In mode 2, a slot with type 0 or less gets an "empty" label in place of
                        // an icon and value.
                        if (slot_idx > 0)
                        {
                            draw_ptn_sub(app, para_icon_tbl[slot_idx - 1], x + 37 + i * slot_mode[mode], y + 41, 100, 100, 0);

                            draw_lim = get_wep_param(app, param_idx, 2 + i);
                            draw_kazu_str_sub(app, draw_lim, 1, x + 110 + i * slot_mode[mode], y + 50 + 2, 1, 8, 0x10);
                            drawString_sub(app, "％", x + 110 + 20 + i * slot_mode[mode], y + 50 + 2, 0x08);
                        }
                        else
                        {
                            if (japan)
                            {
                                drawString_sub(app, "空き", x + 111 + i * slot_mode[mode], y + 50 + 2, 0x09);
                            }
                            else
                            {
                                drawString_sub(app, "Empty", x + 111 + i * slot_mode[mode], y + 50 + 2, 0x09);
                            }
                        }
                    }
                    else if (mode == 3)
                    {
                        // Mode 3 draws only the icon and the percentage, with no slot label.
                        __setColor(app, 0x00ffffff);
                        setShadowColor(app, 0x00000000);

                        draw_ptn_sub(app, para_icon_tbl[slot_idx - 1], x - 55 + i * slot_mode[mode], y, 100, 100, 0);

                        draw_lim = get_wep_param(app, param_idx, 2 + i);
                        draw_kazu_str_sub(app, draw_lim, 1, x + 18 + i * slot_mode[mode], y + 11, 1, 8, 0x10);
                        drawString_sub(app, "％", x + 18 + 20 + i * slot_mode[mode], y + 11, 0x08);
                    }
                    else
                    {
                        //サイズは適当に感じ
                        draw_ptn_sub(app, para_icon_tbl[slot_idx - 1], x + i * slot_mode[mode], y, 80, 80, 0);
                        // Modes 0 and 4 draw a smaller icon at 80% size, with the percentage value
                        // beside it.
                        draw_kazu_str_sub(app, get_wep_param(app, param_idx, 2 + i), 1, x + 61 - 4 + i * slot_mode[mode], y + 7 - 2, 1, 8, 0x10);
                    }
                }
                else
                {
                    break;
                }
            }
            else
            {
                break;
            }
        }
    }

    //武器生成は装備品に付けるものよ
    void wep_list_set2(GameLib app, int chr, int sel_list_idx, int mode)
    {
        int i, j;
        int work;
        int start_num = 0;

        // mnuMax counts entries as they are added, and the parallel arrays shop_item_list and
        // shop_price_list are filled at the same index.
        app.mnuMax = 0;

        //魔法具の粉衣出来る　１９度増えたシステム
        if (mode >= 0)
        {
            // If item 380 is held, the menu starts with an extra 9999 entry. This number is
            // outside every list position and every 150+chr value, so it cannot be mistaken for a
            // weapon.
            if (get_have_item_num(app, 380, 1) > 0)
            {
                app.shop_price_list[app.mnuMax] = 0;
                app.shop_item_list[app.mnuMax++] = 9999; //重複かなかぶりする可能性が低すぎる番地
                // start_num counts the fixed entries at the head of the menu. Those entries are
                // not list positions, so the sort below must skip them.
                start_num = app.mnuMax;
            }
        }

        //拡張武器を表示
        if ( sel_list_idx < 150 )
        {
            // Word 514+chr in the range 100 to 199 means the character has an extended weapon.
            if (app.scr_hensu[514 + chr] >= 100 && app.scr_hensu[514 + chr] < 200)
            {
                // A negative mode skips the slot filter. Otherwise the weapon must have a slot of
                // type mode at level KEY_DIR_16 or higher that the selected weapon does not have
                // yet.
                if (mode < 0 || chk_wep_slot_lv(app, 150 + chr, mode, KEY_DIR_16, sel_list_idx))
                {
                    app.shop_price_list[app.mnuMax] = 0;
                    app.shop_item_list[app.mnuMax++] = (System.Int16)(150 + chr);
                    start_num = app.mnuMax;
                }
            }
        }

        for (i = 0; i < 150; i++)
        {
            // Skips the weapon being worked on, so it cannot be picked as its own material.
            if ( sel_list_idx >= 150 || sel_list_idx != i )
            {
                if (app.scr_hensu[1700 + i] != -1)
                {
                    if (mode < 0 || chk_wep_slot_lv(app, i, mode, KEY_DIR_16, sel_list_idx))
                    {
                        work = ((System.Int16)(app.scr_hensu[1700 + i] & 0xFF)) + 0x64;

                        // Adds 0x64 back to the stored low byte to get the item number. Bit chr of
                        // field 3 of that item must be set for the weapon to be listed for this
                        // character.
                        if ((item_dat_tbl[work][3] & 1 << chr) != 0)
                        {
                            app.shop_price_list[app.mnuMax] = 0;
                            app.shop_item_list[app.mnuMax++] = (System.Int16)i;
                        }
                    }
                }
            }
        }

        // Sorts only the weapon entries after the fixed head entries. wep_sort_list reads word
        // 1700+value for each entry, which works only for list positions.
        wep_sort_list(app, app.shop_item_list, start_num, app.mnuMax);
    }

    //武器リストを作る
    void wep_list_set(GameLib app, int chr)
    {
        int i, j;
        int work;
        int start_num = 0;

        //選ばれているキャラ数で武器リストを作る例
        int[,] tbl = { {0,0}, { 20, 15 }, { 20, 92 }, { 20, 25 }, { 20, 100 } };

        app.have_item_list_max = 0;

        //拡張武器を待機状態に
        if (app.scr_hensu[514 + chr] >= 100 && app.scr_hensu[514 + chr] < 200)
        {
            // Unlike wep_list_set2, there is no slot filter here. This only builds the list of
            // weapons the character can hold or equip.
            if (tbl[chr,0] == 0 || app.scr_hensu[tbl[chr, 0]] >=  tbl[chr, 1] )
            {
                app.have_item_list[app.have_item_list_max++] = (System.Int16)(150 + chr);
                // The extended weapon is kept first, and only the entries after it are sorted.
                start_num = 1;
            }
        }

        for (i = 0; i < 150; i++)
        {
            if (app.scr_hensu[1700 + i] != -1)
            {
                // Decodes the item number as in wep_list_set2 (low byte + 0x64) to check the
                // character bit.
                work = ((System.Int16)(app.scr_hensu[1700 + i] & 0xFF)) + 0x64;

                if ((item_dat_tbl[work][3] & 1 << chr) != 0)
                {
                    app.have_item_list[app.have_item_list_max++] = (System.Int16)i;
                }
            }
        }

        //ソートする
        wep_sort_list(app, app.have_item_list, start_num, app.have_item_list_max);
    }

    //並び変え
    void wep_sort_list(GameLib app, System.Int16[] list, int start_idx, int sort_max)
    {
        int i, j, o;
        int item;
        int item_no_max = 0;
        // Collects each distinct weapon type (list low byte) found in the range.
        int[] item_no_tbl = new int[150];

        List<System.Int16> sort_list = new List<System.Int16>(150);

        //アイテム種類ごとに武器を丸める
        for (i = start_idx; i < sort_max; i++)
        {
            // Searches the types collected so far. Reaching item_no_max means the type is new, so
            // it is appended there; a match stops the search without adding anything.
            for (j = 0; j < 150; j++)
            {
                //    同じ種類ならスルー                       最大値と一致するならスルー
                if (j == item_no_max || item_no_tbl[j] == ((System.Int16)(app.scr_hensu[1700 + list[i]] & 0xFF)))
                {
                    //    最大値と同じ場所なら更新し、最大値数をカウントアップ
                    if (j == item_no_max)
                    {
                        item_no_tbl[j] = ((System.Int16)(app.scr_hensu[1700 + list[i]] & 0xFF));
                        item_no_max++;
                    }

                    break;
                }
            }
        }

        // Exchange sort of the distinct types in ascending order. This order decides the final
        // order of the groups.
        for (i = 0; i < item_no_max; i++)
        {
            for (j = i + 1; j < item_no_max; j++)
            {
                if (item_no_tbl[i] > item_no_tbl[j])
                {
                    o = item_no_tbl[i];
                    item_no_tbl[i] = item_no_tbl[j];
                    item_no_tbl[j] = o;
                }
            }
        }

        //武器の並び変え
        for (i = start_idx; i < sort_max; i++)
        {
            //武器の種類
            item = (System.Int16)(app.scr_hensu[1700 + list[i]] & 0xFF);

            //リストに同じアイテムの想定はあるか
            int l = sort_list.FindLastIndex(list_idx => ((System.Int16)(app.scr_hensu[1700 + list_idx] & 0xFF)) == item);

            // The first weapon of a type is appended, so sort_list keeps all weapons of one type
            // next to each other.
            if (l == -1)
            {
                sort_list.Add(list[i]);
            }
            //リストに同じ武器がある場合 => 同じ種類の武器が二つ以上ある
            else
            {
                //調べているの武器の種類の情報
                int item_slot_num = get_wep_slot_num(app, (System.Int16)((app.scr_hensu[1700 + list[i]] >> 8) & 0xFF));
                // Both values below are read through the record number in the high byte. Parameter
                // 1 is the value that chk_wep_lv_max caps at 999.
                int item_slot_lv = get_wep_param(app, (System.Int16)((app.scr_hensu[1700 + list[i]] >> 8) & 0xFF), 1);

                //同じ種類の最初の配置前に入れる、入った場所には注目してね
                int l2 = sort_list.FindIndex(list_idx => ((System.Int16)(app.scr_hensu[1700 + list_idx] & 0xFF)) == item);

                // Scans from the back of this type's group toward its front. The new weapon goes
                // after the first weapon it beats (more slots, or the same number of slots and a
                // higher parameter 1). This keeps each group in ascending order. Example: slot
                // counts 1,3 plus a new 2 give 1,2,3.
                for (j = l; j >= l2; j-- )
                {
                    if (item_slot_num > get_wep_slot_num(app, (System.Int16)((app.scr_hensu[1700 + sort_list[j]] >> 8) & 0xFF)) ||
                        ( item_slot_num == get_wep_slot_num(app, (System.Int16)((app.scr_hensu[1700 + sort_list[j]] >> 8) & 0xFF)) &&
                        item_slot_lv > get_wep_param(app, (System.Int16)((app.scr_hensu[1700 + sort_list[j]] >> 8) & 0xFF),1)))
                    {
                        sort_list.Insert(j + 1, list[i]);
                        break;
                    }
                }

                //調べている最初の武器よりも優れているか分からない場合
                if (j < l2)
                {
                    sort_list.Insert(l2, list[i]);
                }
            }
        }

        //ソートされたリストの反映
        j = 0;
        // Writes the groups back in ascending type order, starting at start_idx. Example: types
        // met in the order 5,2,5 come out as 2,5,5.
        for (i = 0; i < item_no_max; i++)
        {
            int k = sort_list.FindIndex(list_idx => ((System.Int16)(app.scr_hensu[1700 + list_idx] & 0xFF)) == item_no_tbl[i]);

            if (k >= 0)
            {
                // The Count check stops the copy at the end of sort_list when the last group is
                // the one being copied.
                while (sort_list.Count > k && ((System.Int16)(app.scr_hensu[1700 + sort_list[k]] & 0xFF)) == item_no_tbl[i])
                {
                    list[start_idx + j] = sort_list[k];
                    k++;
                    j++;
                }
            }
        }
    }

    void custom_item_list_set(GameLib app, int mode)
    {
        // Only the menu count is reset; neither mode branch adds entries.
        app.mnuMax = 0;

        if (mode == 0)
        {
        }
        else if (mode == 1)
        {

        }
    }

    /*
    武器の成長システム
    */
    int get_wep_next_exp(int atk)
    {
        // Integer arithmetic. Example: atk 40 gives 40*(KEY_DIR_ANA_ALL+20)/100, with the fraction
        // dropped. Larger attack values therefore grow the requirement faster than linearly.
        int level_up_val = KEY_DIR_ANA_ALL + atk / 2;
        int next = atk * level_up_val / 100;

        // The result is capped at 999.
        if (next > 999)
        {
            next = 999;
        }

        return next;
    }

    int get_equ_wep_next_exp(GameLib app, int chr)
    {
        // Uses the attack of the weapon the character has equipped, with mode 3, as input to the
        // shared formula.
        int atk = get_equ_wep_atk(app, chr, 3);

        return get_wep_next_exp(atk);
    }

    int get_equ_wep_next_exp(GameLib app, int chr, int add_lv)
    {
        // Same as above, but add_lv is passed on to the attack lookup so the requirement can be
        // computed for a level other than the current one.
        int atk = get_equ_wep_atk(app, chr, 3, add_lv);

        return get_wep_next_exp(atk);
    }

    int get_have_wep_next_exp(GameLib app, int list_idx)
    {
        // Same formula, based on a weapon in the list rather than an equipped one.
        int atk = get_have_wep_atk(app, list_idx, 3);

        return get_wep_next_exp(atk);
    }

    int get_have_wep_next_exp(GameLib app, int list_idx, int add_lv)
    {
        // List version of the add_lv variant above.
        int atk = get_have_wep_atk(app, list_idx, 3, add_lv);

        return get_wep_next_exp(atk);
    }

    //武器レベルの最大値を探る関数
    //mode:1=武器レベル
    bool chk_wep_lv_max(GameLib app, int list_idx, int mode)
    {
        int item;
        bool flg = false;

        // Positions 150 and above stand for extended weapons: position 150+n reads its record
        // number from word 1694+n, not from the list.
        if (list_idx >= 150)
        {
            item = app.scr_hensu[1694 + (list_idx - 150)];
        }
        else
        {
            // Normal list entries keep the 1-based record number in the high byte.
            item = (System.Int16)(app.scr_hensu[1700 + list_idx] >> 8 & 0xff);
        }

        // Only mode 1 can return true, when parameter 1 has reached 999. Every other mode returns
        // false.
        if (mode == 1)
        {
            if (get_wep_param(app, item, 1) >= 999)
            {
                flg = true;
            }
        }
        else if (mode >= 2 && mode <= 5)
        {

        }

        return flg;
    }

    //拡張武器をスロットに使っているかどうか
    //list_idx：引き継ぎ武器の番号
    //slot_type：見たいスロットの番号
    //lv：最低ラインのレベル
    bool chk_wep_slot_lv(GameLib app, int list_idx, int slot_type, int lv, int sel_list_idx)
    {
        int i, j, item;
        bool flg = false;

        // Record lookup is the same as in chk_wep_lv_max: positions 150 and above read word
        // 1694+n.
        if (list_idx >= 150)
        {
            item = app.scr_hensu[1694 + (list_idx - 150)];
        }
        else
        {
            item = (System.Int16)(app.scr_hensu[1700 + list_idx] >> 8 & 0xff);
        }

        //全部の素材を見る
        if (slot_type == 0)
        {
            for (i = 0; i < 4; i++)
            {
                j = get_wep_param(app, item, 10 + i);

                if (j > 0 && j != KEY_DIR_7 )
                {
                    if (get_wep_param(app, item, 2 + i) >= lv)
                    {
                        flg = true;

                        // A slot whose type the selected weapon already has clears the flag again,
                        // and the search goes on to the next slot. Only a type the selected weapon
                        // lacks ends the loop with true.
                        if (chk_have_wep_slot(app, sel_list_idx, j))
                        {
                            flg = false;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }
        //決まった素材を見る
        else
        {
            // For a specific type, one slot of that type reaching lv is enough. The selected
            // weapon must then not already have that type.
            for (i = 0; i < 4; i++)
            {
                if (get_wep_param(app, item, 10 + i) == slot_type)
                {
                    if (get_wep_param(app, item, 2 + i) >= lv)
                    {
                        flg = true;
                        break;
                    }
                }
            }

            if (flg && chk_have_wep_slot(app, sel_list_idx, slot_type))
            {
                flg = false;
            }
        }

        return flg;
    }

    int get_now_wep_have_max(GameLib app)
    {
        int max;
        int i;
        // Base capacity of 90, plus 10 for each of the six words 3530 to 3535 that equals 2.
        // Example: three such words give 120.
        max = 90;

        for (i = 0; i < 6; i++)
        {
            if (app.scr_hensu[3530 + i] == 2)
            {
                max += 10;
            }
        }

        // The limit of 150 matches the 150 list positions that the list functions use.
        if (max > 150)
        {
            max = 150;
        }

        return max;
    }

    /*Menu_BG_Ctrl*/
    //*Action をメニューの項目に使っているか
    int menu_flick_chk(GameLib app, int sel, int max)
    {
        int action;
        int ret = 0;

        // A new drag is read only when no flick scroll is running. While a scroll runs, 1 is
        // returned so the caller knows the menu is busy.
        if (app.menu_pos_spd_x == 0)
        {
            int tap_w;
            int tap_h;
            int tap_on_x;
            int tap_on_y;
            int tap_type;

            action = drag_ctrl(0, out tap_w, out tap_h, out tap_on_x, out tap_on_y, out tap_type, true, 0x0f, 0x06);

            // Action 0 or 0x13 resets the scroll offset. Other actions outside the two flick
            // ranges return 0 and leave the offset unchanged.
            if (action == 0 || action == 0x13)
            {
                app.menu_pos_add_x = 0;
            }
            else if (max > 0)
            {
                //Flick Left
                if (action >= 0xa && action <= 0x0d)
                {
                    // Returns 2 for a left flick on the last item (sel equals max) and 3 for a
                    // right flick on item 0, without starting a scroll. Otherwise 1 is returned
                    // and the scroll direction is set for menu_flick_ctrl.
                    if (sel == max)
                    {
                        ret = 2;
                    }
                    else
                    {
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = -1;
                        ret = 1;
                    }
                }
                //Flick Right
                else if (action >= 0x02 && action <= 0x5)
                {
                    if (sel == 0)
                    {
                        ret = 3;
                    }
                    else
                    {
                        app.menu_pos_add_x = 0;
                        app.menu_pos_spd_x = 1;
                        ret = 1;
                    }
                }
            }
        }
        else
        {
            ret = 1;
        }

        return ret;
    }

    int menu_flick_ctrl(GameLib app, ref int sel, int add)
    {
        int ret = 0;

        if (app.menu_pos_spd_x != 0)
        {
            // mul is the remaining distance to a full 960-pixel shift in the scroll direction.
            // Each call moves 85% of it, limited to 100 pixels.
            int mul = 960 * app.menu_pos_spd_x - app.menu_pos_add_x;
            int mul_add = mul * 85 / 100;
            if (mul_add > 100)
            {
                mul_add = 100;
            }
            else if (mul_add < -100)
            {
                mul_add = -100;
            }
            app.menu_pos_add_x += mul_add;

            // Checks the distance from before this call's move. Example: a remaining distance of
            // -60 moves -51 and leaves -9; the next call sees -9 and ends the scroll.
            if (app.menu_pos_spd_x < 0 && mul > -10 || app.menu_pos_spd_x > 0 && mul < 10)
            {
                // Subtracting speed times add means a left flick (speed -1) raises sel by add, and
                // a right flick lowers it.
                sel -= (System.Int16)(app.menu_pos_spd_x * add); 
                app.menu_pos_add_x = 0;
                app.menu_pos_spd_x = 0;

                ret = 1;
            }
        }

        return ret;
    }

    void menu_flick_set(GameLib app, int jump_idx, int idx_start, int disp_max, int loop)
    {
        // The jump target is the first index of page jump_idx. Example: page 2 with 6 items per
        // page gives 12.
        app.menu_flick_jump_idx = jump_idx * disp_max;

        // A target after idx_start scrolls left (speed -1, the same as a forward flick). A nonzero
        // loop reverses both directions.
        if (app.menu_flick_jump_idx > idx_start)
        {
            if (loop == 0)
            {
                app.menu_pos_add_x = 0;
                app.menu_pos_spd_x = -1;
            }
            else
            {
                app.menu_pos_add_x = 0;
                app.menu_pos_spd_x = 1;
            }
        }
        else
        {
            if (loop == 0)
            {
                app.menu_pos_add_x = 0;
                app.menu_pos_spd_x = 1;
            }
            else
            {
                app.menu_pos_add_x = 0;
                app.menu_pos_spd_x = -1;
            }
        }
    }

    void menu_flick_init(GameLib app)
    {
        app.menu_pos_add_x = 0;
        app.menu_pos_spd_x = 0;
        // -1 marks that no jump target or jump cursor is pending.
        app.menu_flick_jump_idx = -1;
        app.menu_flick_jump_csr = -1;
    }

    void draw_menu_back(GameLib app)
    {
        int i, j;
        // The size of pattern 94 sets the tile spacing, and its four entries in all_ptn start at
        // 94*4.
        int w = get_ptn_width(app, 94);     //背景のウィンドウのサイズに対応させている
        int h = get_ptn_height(app, 94);
        int bg_ptn_idx = 94 * 4;
        int idx = app.all_idx[94];
        int a = app.all_ptn[bg_ptn_idx];
        int b = app.all_ptn[bg_ptn_idx + 1];
        int c = app.all_ptn[bg_ptn_idx + 2];
        int d = app.all_ptn[bg_ptn_idx + 3];

        //背景タイルを描く
        for (i = 0; i < 10; i++)
        {
            for (j = 0; j < 6; j++)
            {
                // Two corners of the top row use their own patterns, 210 and 312. Their all_ptn
                // entries start at 210*4 = 840 and 312*4 = 1248. The left corner is drawn 5 pixels
                // right and 4 pixels down.
                if (i == 0 && j == 0)
                {
                    SprReq(app.all_idx[210], i * w + 5, j * h + 4, app.all_ptn[840], app.all_ptn[841], app.all_ptn[842], app.all_ptn[843], 0, 0, 100, 100, 0, -1, 0);
                }
                else if (i == 9 && j == 0)
                {
                    SprReq(app.all_idx[312], i * w, j * h + 4, app.all_ptn[1248], app.all_ptn[1249], app.all_ptn[1250], app.all_ptn[1251], 0, 0, 100, 100, 0, -1, 0);
                }
                else
                {
                    SprReq(idx, i * w, j * h, a, b, c, d, 0, 0, 100, 100, 0, -1, 0);
                }
            }
        }

        //画面上部の黄色部分
        for (i = 0; i < 10; i++)
        {
            if (i == 0)
            {
                // Row 6 is drawn separately with the fourth pattern value reduced by 32. Its end
                // pieces use patterns 352 and 353 (entries 1408 and 1412).
                SprReq(app.all_idx[352], i * w + 5, 6 * h, app.all_ptn[1408], app.all_ptn[1409], app.all_ptn[1410], app.all_ptn[1411] -32, 0, 0, 100, 100, 0, -1, 0);
            }
            else if (i == 9)
            {
                SprReq(app.all_idx[353], i * w, 6 * h, app.all_ptn[1412], app.all_ptn[1413], app.all_ptn[1414], app.all_ptn[1415] - 32, 0, 0, 100, 100, 0, -1, 0);
            }
            else
            {
                SprReq(idx, i * w, 6 * h, a, b, c, d - 32, 0, 0, 100, 100, 0, -1, 0);
            }
        }

        //背景を暗くする
        fillRectGradationRGB(0, 0, 960, 640, 0, 0, 0, 70, 0);

        // The window frame is drawn last, so it sits above the darkened tiles.
        window_draw(app, 0, 0, 960, 640, 1, 11, 100);
    }

    void title_menu_back(GameLib app)
    {
        // The background is skipped only when menu_act_time is 0 and title_menu_end_flg is
        // nonzero.
        if (app.menu_act_time != 0 || app.title_menu_end_flg == 0)
        {
            draw_menu_back(app);
        }
    }

    void title_menu_back_end(GameLib app)
    {
        int idx = 45;
    }

    //項目ごとに位置を違う事が出来るようにメニューの項目ごとに初期化させる
    void menu_save_init(GameLib app)
    {
        // Stores the current selection settings in the bk_ fields before this menu changes them.
        app.sftKeyChg = 3;
        app.bk_selNum = app.selNum;
        app.bk_selVec = app.selVec;
        app.bk_selMax = app.selMax;
        app.bk_selXlen = app.selXlen;
        app.bk_selLoopMode = app.selLoopMode;
        app.selSys = 0;

        // The cursor starts at the position held in save data word 4.
        app.menu_csr = app.sys_save[4];
        app.menu_idx_start = app.menu_csr;

        save_item_make(app);

        // When the menu is not opened through a title jump, its control, draw and return handlers
        // are registered, and an interstitial load is requested. Otherwise only gamPha is set to
        // 0x19.
        if (app.title_jump == 0)
        {
            add_menu(menu_save_ctrl, menu_save_draw, menu_save_ret);
            app.sub_cock_draw_cancel_flg = 1;
            interstitial_load_request(app, 1, 0);
        }
        else
        {
            app.sftKeyChg2 = 0;
            app.gamPha = 0x19;
        }

        // A clear save and a taiken save both set sftKeyChg to 9, replacing the 3 set above.
        if (app.clr_save_flg != 0)
        {
            app.sftKeyChg = 9;
            app.sftKeyChg2 = 0;
        }

        if (app.taiken_save_flg != 0)
        {
            app.sftKeyChg = 9;
            app.sftKeyChg2 = 0;
        }

        app.genCnt = 0;
        app.genFlg = 0;

        /*項目ごとにした方が楽*/
        app.selGrp = 1;
        app.selEqu = 3;
        app.selEqu = 5;
        // With selEqu ending at 5, a stored cursor of 5 or more goes back to 0.
        if (app.menu_csr >= app.selEqu)
        {
            app.menu_csr = 0;
        }

        // Clears any flick scroll left over from an earlier menu before this one starts.
        menu_flick_init(app);
        page_window_touch_init(app);

        app.sys_menu_pha = 25;
    }
}
