using System;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

#if !UNITY_5 && !UNITY_2018 && !UNITY_2019
    using UnityEngine.Analytics;
#endif

#if UNITY_5 || UNITY_2018 || UNITY_2019
	using GoogleMobileAds;
	using GoogleMobileAds.Api;
	using GoogleMobileAds.Api.Mediation;
	using FlatBuffers;
#endif

#if (UNITY_IOS) && UNITY_2017_1_OR_NEWER
    using UnityEngine.iOS;
#endif

#if UNITY_IOS
#endif

#if UNITY_ANDROID
	using com.adjust.sdk;
    using AppsFlyerSDK;
    using Unity.Notifications.Android;
#endif

#if UNITY_IOS
    using Unity.Notifications.iOS;
#endif
public partial class gameSystem {



    // ヘルプ画像 (1438 から) の矩形
    private short [] help_ptn = ptn_cell_tbl(3, null);

    // ヘルプ本文の "#NNN" が指す絵 { パターン (負: なし), x, y }
    private int [][] help_ptn_tbl = { new int[] { 1438, 480, 0 }, new int[] { 1439, 480, 0 } };


    // 文面は失われた: 10 項目の名前、項目ごとに 2 行の説明、本文は画面 1 枚 (KEY_DIR_1 行) ぶん
    private String[] help_head_setumei = fill_tbl(20, "");

    private String[] e_help_head_setumei = fill_tbl(20, "");


    private static String[] help_head = fill_tbl(10, "");

    private static String[] e_help_head = help_head;

    private static readonly String[][] help = fill_rows(10, fill_tbl(KEY_DIR_1, ""));

    private static readonly String[][] e_help = help;

    private void menu_option_ret(GameLib app) {
        if (app.selSubMnu == 0) {
            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
            analytics_setting(app);
            analytics_option_change_chk_exec(app);
            vib_time_set(app, 99);
            txt_spd_chg(app);
            if (app.scr_flg[140] != app.sys_save[KEY_DIR_11])
            {
                int story_num = get_story_quest_num(app);
                analytics_gameLV_change(app, app.sys_save[KEY_DIR_11] & 0xff, story_num, 1);
            }
            app.scr_flg[140] = app.sys_save[KEY_DIR_11];
            app.chrMakChk = true;
            app.selMnu = 7;
            sel_ctrl_sub_init(app, 2, app.selSys, 8, 4, 1);
            app.sub_cock_draw_cancel_flg = 0;
            app.selGrp = 0;
            app.selOpt = 0;
            app.genCnt = 0;
            app.selEqu = 0;
            kill_menu();
        } else {
            app.selSubMnu = 0;
        }
    }

    private void menu_setting_init(GameLib app) {
        app.selAsk = 0;
        app.genFlg = 0;
        app.selEqu = shared_data.key_disp_ofs[0].ofsX;
        app.genCnt = shared_data.key_disp_ofs[0].ofsY;
        app.selItm = 0;
        app.selUse = 0;
        if (app.title_jump != 0) {
            app.sub_menu_flg = 1;
        } else {
            add_menu(this.menu_setting_ctrl, this.menu_setting_draw, this.menu_setting_ret);
        }
    }

    private void menu_setting_ctrl(GameLib app) {
        int r_idx;
        int width;
        int height;
        int row;
        row = 0;
        int sys_x = KEY_DIR_30;
        int sys_y = 340;
        if (app.menu_act_time == 0 && app.title_menu_end_flg == 0) {
            if (app.selGrp != 0 || app.title_jump != 0) {
                if ((app.joyCnt & (DEF_KEY_MOVE | _KEY_DIR_SELECT)) == 0 && (app.joyTrg & 0x1C000L) != 0) {
                    r_idx = get_sc_key_idx(app.joyTrg & 0x1C000L);
                    if (r_idx != app.selAsk) {
                        app.selAsk = r_idx;
                        if (touch_mode == 0) {
                            snd_req_sub(app, KEY_DIR_9, 1);
                        } else {
                            row = 1;
                        }
                    } else {
                        row = 1;
                    }
                }
                if ((app.joy & _KEY_DIR_ANA_ALL2) != 0 || app.selItm != 0 && (app.joy & DEF_KEY_MOVE) != 0) { 
                    width = get_sys_image_size(2, 0);
                    height = get_sys_image_size(2, 1);
                    if ((app.sys_save[KEY_DIR_14] == 3) || (app.sys_save[KEY_DIR_28] == 1)) {
                        width = width * KEY_ALL_WORK_IDX / 100;
                        height = height * KEY_ALL_WORK_IDX / 100;
                    }
                    if ((app.joy & _KEY_DIR_ANA_ALL2) != 0) {
                        app.selEqu = shared_data.analog_gage_x_w[1] - width/2 - sys_x;
                        app.genCnt = shared_data.analog_gage_y_w[1] - height/2 - sys_y - screen_ofy*2;
                    } else {
                        if ((app.joy & 0x01L) != 0) {
                            app.genCnt -= 10 + app.selUse;
                            app.selUse++;
                            if (app.selUse > 10) {
                                app.selUse = 10;
                            }
                        }
                        if ((app.joy & 0x08L) != 0) {
                            app.genCnt += 10 + app.selUse;
                            app.selUse++;
                            if (app.selUse > 10) {
                                app.selUse = 10;
                            }
                        }
                        if ((app.joy & 0x80L) != 0) {
                            app.selEqu -= 10 + app.selUse;
                            app.selUse++;
                            if (app.selUse > 10) {
                                app.selUse = 10;
                            }
                        }
                        if ((app.joy & 0x40L) != 0) {
                            app.selEqu += 10 + app.selUse;
                            app.selUse++;
                            if (app.selUse > 10) {
                                app.selUse = 10;
                            }
                        }
                    }
                    if ((sys_x + app.selEqu) < KEY_DIR_16) {
                        app.selEqu = KEY_DIR_16 - sys_x;
                    } else if ((sys_x + app.selEqu + width) > 470) {
                        app.selEqu = 470 - sys_x - width;
                    }

                    if ((sys_y + app.genCnt) < 170) {
                        app.genCnt = 170 - sys_y;
                    } else if ((sys_y + app.genCnt + height) > 610) {
                        app.genCnt = 610 - sys_y - height;
                    }
                } else if (app.selItm == 0 || row == 1) {
                    if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || row == 1) {
                        snd_req_sub(app, KEY_DIR_10, 1);
                        if (app.selAsk == 0) { 
                            app.genFlg = 1;
                            if (app.title_jump != 0) {
                                app.genFlg = 0;
                                app.sub_menu_flg = 0;
                                app.selItm = 0;
                                app.selUse = 0;
                                
                                key_pos_chg(app.selEqu, app.genCnt);
                                key_pos_save(app, app.selEqu, app.genCnt);
                            } else {
                                app.selItm = 0;
                                app.selUse = 0;
                                menu_setting_ret(app);
                            }
                        } else if (app.selAsk == 1) {
                            app.selEqu = 0;
                            app.genCnt = 0;
                            if ((app.sys_save[KEY_DIR_14] == 3) || (app.sys_save[KEY_DIR_28] == 1)) {
                                app.genCnt = 610 - (340 + get_sys_image_size(2, 1) * KEY_ALL_WORK_IDX / 100);
                            }
                        } else {
                            app.sys_save[KEY_DIR_30] += 10;
                            if (app.sys_save[KEY_DIR_30] > 100) {
                                app.sys_save[KEY_DIR_30] = 10;
                            }
                            data_idx_save(app, app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
                        }
                    } else if ((app.joyCnt & 0x80L) != 0) {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        app.selItm = 1;
                    } else if ((app.joyCnt & 0x09L) != 0) {
                        snd_req_sub(app, KEY_DIR_9, 1);
                        if ((app.joyCnt & 0x08L) != 0) {
                            app.selAsk++;
                            if (app.selAsk > 2) {
                                app.selAsk = 0;
                            }
                        } else {
                            app.selAsk--;
                            if (app.selAsk < 0) {
                                app.selAsk = 2;
                            }
                        }
                    }
                } else if ((app.joy & DEF_KEY_MOVE) == 0) {
                    app.selUse = 0;
                }
            }
        }
        if (app.title_jump != 0 && app.menu_act_time == 0) {
            if (app.title_menu_end_flg != 0) {
                app.sub_menu_flg = 0;
                app.genFlg = 0;
                app.genCnt = 0;
                menu_option_ctrl(app);
            } else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                if ((app.joyTrg & _KEY_DIR_SOFT1) == 0) {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    app.title_menu_end_flg = 1;
                } else {
                    snd_req_sub(app, KEY_DIR_10, 1);
                    if (app.selItm != 0) {
                        app.selItm = 0;
                    } else {
                        app.genFlg = 0;
                        app.genCnt = 0;
                        app.selEqu = 0;
                        app.sub_menu_flg = 0;
                    }
                }
            }
        }
    }

    private void menu_setting_draw(GameLib app) {
        int x;
        int y;
        int color;
        string[] button_misc_setumei_buffer_j = {"決　定", "やりなおし" };
        string[] button_misc_setumei_buffer_e = {"Confirm", "Redo"};
        window_draw(app, 6, 8, 948, 74, KEY_DIR_2, 0, 100);
        fillRectRGB(KEY_DIR_16 - disp_size_ofs, 170 + screen_ofy, 440, 440, -855694593, 0, 1);
        x = KEY_DIR_30 + app.selEqu - disp_size_ofs;
        y = 340 + app.genCnt + screen_ofy;
        int analog_ofs = 100;
        if ((app.sys_save[KEY_DIR_14] == 3) || (app.sys_save[KEY_DIR_28] == 1)) {
            analog_ofs = analog_ofs * KEY_ALL_WORK_IDX / 100;
        }
        SprReqSub(shared_data.sys_tex_font[2], x, y, -1, -1, -1, -1, 0, 0, analog_ofs, analog_ofs, 0, -1, 0, app.sys_save[KEY_DIR_30], 100);
        sys_key_req(KEY_DIR_ANA_ALL2, KEY_DIR_16 - disp_size_ofs, 170 + screen_ofy, 440, 440, 1, 2);
        __setColor(app, 0x00FFFFFF);
        setShadowColor(app, 0);
        if (japan) {
            drawString_sub(app, "操作パッド、ボタンの透明度設定", 710, 128, 9);
        } else {
            drawString_sub(app, "Gamepad transparency", 710, 128, 9);
        }

        color = 1;
        int flag = 1;
        __setColor(app, 0x00FFFFFF);
        if (app.selAsk == 2) {
            if (app.sys_save[KEY_DIR_17] != 0 && app.selItm == 0) {
                flag |= 16384;
                __setColor(app, 0x00FFFF00);
            }
        }
        draw_win_cur_area(app, 614, 163, 208, 70, flag, color, 100, 16);
        drawString_sub(app, "" + get_str_large_num(app, app.sys_save[KEY_DIR_30], 1) + "%", 614 + 104, 163 + 23, 9);

        __setColor(app, 0x00FFFFFF);
        if (japan) {
            drawString_sub(app, "画面左下の操作パッドをお好みの位置へタップ、もしくはドラッグしてください。", 480, KEY_DIR_2, 9);
            drawString_sub(app, "左の四角いエリア内であればどこでも自由に配置できます。", 480, KEY_DIR_MENU, 9);
        } else {
            drawString_sub(app, "This can be adjusted as needed by simply tapping or dragging", 480, KEY_DIR_2, 9);
            drawString_sub(app, "anywhere in the specified area on the left.", 480, KEY_DIR_MENU, 9);
        }

        for (int cnt = 0; cnt < 2; cnt++) {
            x = 564;
            y = 343 + cnt * 110;
            color = 1;
            flag = 1;
            __setColor(app, 0x00FFFFFF);
            if (cnt == app.selAsk) {
                if (app.sys_save[KEY_DIR_17] != 0 && app.selItm == 0) {
                    flag |= 16384;
                    __setColor(app, 0x00FFFF00);
                }
            }
            draw_win_cur_area(app, x, y, 310, 70, flag, color, 100, 14 + cnt);
            if (japan) {
                drawString_sub(app, button_misc_setumei_buffer_j[cnt], x + 310/2, y + 23, 9);
            } else {
                drawString_sub(app, button_misc_setumei_buffer_e[cnt], x + 310/2, y + 23, 9);
            }
        }
    }

    private void menu_setting_ret(GameLib app) {
        if (app.selItm != 0) {
            app.selItm = 0;
        } else {
            if (app.genFlg != 0) {
                key_pos_chg(app.selEqu, app.genCnt);
                key_pos_save(app, app.selEqu, app.genCnt);
            }
            app.genFlg = 0;
            app.genCnt = 0;
            app.selEqu = 0;
            kill_menu();
        }
    }

    private void menu_help_init(GameLib app) {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.help_idx = app.help_sub_idx = 0;
        app.help_idx_sta = 0;
        app.selGrp = 3;
        GSYS.res_unload_req_flg = 1;
        if (app.title_jump == 0) {
            add_menu(this.menu_help_ctrl, this.menu_help_draw, this.menu_help_ret);
            app.sub_cock_draw_cancel_flg = 1;
        } else {
            app.sftKeyChg2 = KEY_DIR_17;
            app.gamPha = KEY_DIR_4;
        }
        sel_ctrl_sub_init(app, 2, app.help_sub_idx, 10, 2, 1);
        app.sys_menu_pha = 0;
        app.help_idx_ana_y = -1;
        app.help_idx_ana_spd = 0;
        app.genCnt = 0;
    }

    private void menu_help_ctrl(GameLib app) {
        int r_idx;
        int ang;
        int ang_spd;
        int j_axis;
        int j_axis_del;
        int j_axis_dou_num;
        int i;
        int ret;
        ret = 0;
        int jump = 0;

        if (app.menu_act_time == 0 && app.title_menu_end_flg == 0) {
            if (app.selGrp != 0 || app.title_jump != 0) {
                if (app.sys_menu_pha == 0) {
                    if ((app.joyCnt & (DEF_KEY_MOVE | _KEY_DIR_SELECT)) == 0 && (app.joyTrg & 0xFFC000L) != 0) {
                        r_idx = get_sc_key_idx(app.joyTrg & 0xFFC000L);
                        if (r_idx == app.help_sub_idx) {
                            jump = 1;
                        } else {
                            snd_req_sub(app, KEY_DIR_9, 1);
                            ret = 1;
                            app.help_sub_idx = (sbyte)r_idx;
                            sel_ctrl_sub_init(app, 2, app.help_sub_idx, 10, 2, 1);
                        }
                    }
                    if (ret == 0) {
                        if ((app.joyTrg & _KEY_DIR_SELECT) != 0 || jump != 0) {
                            snd_req_sub(app, KEY_DIR_10, 1);
                            app.sys_menu_pha = 1;
                            app.help_idx = 0;
                            app.help_idx_sta = 0;
                            app.help_idx_ana_spd = 0;
                            int[] help_ptn_num = {4, 4, 14, 14, 15, 15, 15, 15, 16, 16};
                            image_ptn_set_name_png(app, "set", KEY_DIR_26, help_ptn, 1438, help_ptn_num[app.help_sub_idx], KEY_ALL_WORK_IDX);
                        } else {
                            app.help_sub_idx = (sbyte)sel_ctrl(app);
                        }
                    }
                } else {
                    if ((app.joyCnt & (DEF_KEY_MOVE | _KEY_DIR_SELECT)) == 0) {
                        if ((app.joyTrg & _KEY_DIR_4) != 0) {
                            jump = 1;
                        } else if ((app.joyTrg & _KEY_DIR_5) != 0) {
                            jump = 2;
                        } else if ((app.joyCnt & _KEY_DIR_SC_UP) != 0) {
                            jump = 3;
                        } else if ((app.joyCnt & _KEY_DIR_SC_DN) != 0) {
                            jump = 4;
                        } 
                    }

                    i = drag_ctrl(0, out j_axis, out j_axis_del, out j_axis_dou_num, out ang, out ang_spd, true, 7, 6);
                    if (j_axis_del != 0 || app.help_idx_ana_spd != 0) {
                        if (app.help_idx_ana_spd != 0) {
                            if (drag_start_y[0] != -1) {
                                app.help_idx_ana_y = 0;
                                app.help_idx_sta_bk = app.help_idx_sta;
                                app.help_idx_ana_spd = 0;
                            } else {
                                app.help_idx_sta += (short)(app.help_idx_ana_spd * -1 / 65535);
                                app.help_idx_ana_spd = app.help_idx_ana_spd * 85 / 100;
                                if ((app.help_idx_ana_spd / 65535 <= 5) && ((app.help_idx_ana_spd / 65535) >= -5)) {
                                    app.help_idx_ana_spd = 0;
                                }
                            }
                        } else {
                            j_axis_del *= -1;
                            if (app.help_idx_ana_y == -1) {
                                app.help_idx_ana_y = 0;
                                app.help_idx_sta_bk = app.help_idx_sta;
                                app.help_idx_ana_spd = 0;
                            } else {
                                app.help_idx_sta = (short)(app.help_idx_sta_bk + j_axis_del);
                                if ((i >= 6) && (i <= 9)) {
                                    app.help_idx_ana_spd = -(KEY_DIR_6 + (i - 6) * KEY_DIR_1) * 65535;
                                } else if ((i >= 14) && (i <= KEY_DIR_3)) {
                                    app.help_idx_ana_spd = (KEY_DIR_6 + (i - 14) * KEY_DIR_1) * 65535;
                                }
                            }
                        }
                        if (app.help_idx_sta < 0) {
                            app.help_idx_sta = 0;
                            app.help_idx_sta_bk = app.help_idx_sta;
                            app.help_idx_ana_spd = 0;
                            drag_ctrl_start_pos_set(0, 0, 0);
                        } else if ((japan && (app.help_idx_sta > (help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16)) ||
                            (!japan && (app.help_idx_sta > (e_help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16))) {
                            if (japan)
                            {
                                app.help_idx_sta = (short)((help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16);
                            }
                            else
                            {
                                app.help_idx_sta = (short)((e_help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16);
                            }
                            app.help_idx_sta_bk = app.help_idx_sta;
                            app.help_idx_ana_spd = 0;
                            drag_ctrl_start_pos_set(0, 0, 0);
                        }
                    } else {
                        app.help_idx_ana_y = -1;
                        if ((app.joy & _KEY_DIR_ANA_ALL3) != 0) {
                            r_idx = get_analog_item_bar_cur_pos(app, 160, 322, 0, 2);

                            j_axis = r_idx * 65535 / 322;
                            if (japan) {
                                app.help_idx_sta = (short)((help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16 * j_axis / 65535);
                            } else {
                                app.help_idx_sta = (short)((e_help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16 * j_axis / 65535);
                            }
                        } else if ((app.joyCnt & 0x01L) != 0 || jump == 3) {
                            app.genCnt += 2;
                            if (app.genCnt > KEY_DIR_14) {
                                app.genCnt = KEY_DIR_14;
                            }
                            if (app.help_idx_sta > 0) {
                                app.help_idx_sta -= (short)(6 * app.genCnt);
                                if (app.help_idx_sta < 0) {
                                    app.help_idx_sta = 0;
                                }
                            } else {
                                if (japan)
                                {
                                    app.help_idx_sta = (short)((help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16);
                                }
                                else
                                {
                                    app.help_idx_sta = (short)((e_help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16);
                                }
                                if (app.help_idx_sta < 0) {
                                    app.help_idx_sta = 0;
                                }
                            }
                        } else if ((app.joyCnt & 0x08L) != 0 || jump == 4) {
                            app.genCnt += 2;
                            if (app.genCnt > KEY_DIR_14) {
                                app.genCnt = KEY_DIR_14;
                            }
                            if (japan)
                            {
                                if (app.help_idx_sta + 450 == help[app.help_sub_idx].Length * KEY_DIR_16) {
                                    app.help_idx_sta = 0;
                                } else {
                                    app.help_idx_sta += (short)(6 * app.genCnt);
                                    if (app.help_idx_sta + 450 > help[app.help_sub_idx].Length * KEY_DIR_16) {
                                        app.help_idx_sta = (short)(help[app.help_sub_idx].Length * KEY_DIR_16 - 450);
                                    }
                                }
                            }
                            else
                            {
                                if (app.help_idx_sta + 450 == e_help[app.help_sub_idx].Length * KEY_DIR_16)
                                {
                                    app.help_idx_sta = 0;
                                }
                                else
                                {
                                    app.help_idx_sta += (short)(6 * app.genCnt);
                                    if (app.help_idx_sta + 450 > e_help[app.help_sub_idx].Length * KEY_DIR_16)
                                    {
                                        app.help_idx_sta = (short)(e_help[app.help_sub_idx].Length * KEY_DIR_16 - 450);
                                    }
                                }
                            }
                        } else if ((app.joyCnt & 0x80L) != 0 || jump == 1) {
                            if (app.help_idx_sta > 0) {
                                app.help_idx_sta -= 210;
                                if (app.help_idx_sta < 0) {
                                    app.help_idx_sta = 0;
                                }
                            } else {
                                if (japan)
                                {
                                    app.help_idx_sta = (short)((help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16);
                                }
                                else
                                {
                                    app.help_idx_sta = (short)((e_help[app.help_sub_idx].Length - KEY_DIR_1) * KEY_DIR_16);
                                }
                                if (app.help_idx_sta < 0) {
                                    app.help_idx_sta = 0;
                                }
                            }
                        } else if ((app.joyCnt & 0x40L) != 0 || jump == 2) {
                            if (japan)
                            {
                                if (app.help_idx_sta + 450 == help[app.help_sub_idx].Length * KEY_DIR_16)
                                {
                                    app.help_idx_sta = 0;
                                }
                                else
                                {
                                    app.help_idx_sta += 210;
                                    if (app.help_idx_sta + 450 > help[app.help_sub_idx].Length * KEY_DIR_16)
                                    {
                                        app.help_idx_sta = (short)(help[app.help_sub_idx].Length * KEY_DIR_16 - 450);
                                    }
                                }
                            }
                            else
                            {
                                if (app.help_idx_sta + 450 == e_help[app.help_sub_idx].Length * KEY_DIR_16)
                                {
                                    app.help_idx_sta = 0;
                                }
                                else
                                {
                                    app.help_idx_sta += 210;
                                    if (app.help_idx_sta + 450 > e_help[app.help_sub_idx].Length * KEY_DIR_16)
                                    {
                                        app.help_idx_sta = (short)(e_help[app.help_sub_idx].Length * KEY_DIR_16 - 450);
                                    }
                                }
                            }
                        }
                        if ((app.joy & 0x09L) == 0) {
                            app.genCnt = 0;
                        }
                    }
                }
            }
        }
        if (app.title_jump != 0 && app.menu_act_time == 0) {
            if (app.title_menu_end_flg != 0) {
                app.gamPha = app.bk_gamPha;
                bgm_req(app, app.bk_bgm);
                app.sftKeyChg = 3;
                app.sftKeyChg2 = 0;
                app.not_flip_cnt = 1;
                if (app.title_jump != 0) {
                    app.sftKeyChg2 = 0;
                    app.sftKeyChg2 = 7;
                }
                sel_ctrl_sub_init(app, 2, app.selSys, 8, 4, 1);
                app.title_jump = 0;
                app.sys_menu_pha = 0;
                app.title_menu_end_flg = 0;
                GSYS.res_unload_req_flg = 1;
            } else if ((app.joyTrg & _KEY_DIR_SOFT1) != 0) {
                snd_req_sub(app, KEY_DIR_10, 1);
                if (app.sys_menu_pha == 0 || (app.joyTrg & _KEY_DIR_SOFT1) == 0) {
                    app.title_menu_end_flg = 1;
                    app.sftKeyChg = 0;
                } else {
                    image_delete(app, KEY_DIR_26);
                    app.sys_menu_pha = 0;
                }
            }
        }
    }

    private void menu_help_draw(GameLib app) {
        int r_x;
        int r_y;
        int i;
        int j;
        int max_y;
        int yy;
        int limit;
        r_x = 463;
        r_y = 20 + 74;

        int[] cols = {0x00FFE700, 0x009CFF00, 0x00FF97D4, 0x0045FFFD, 0x004BECFF, 0x004BECFF};
        
        if (app.sys_menu_pha == 0) {
            for (i = 0; i < 10; i++) {
                r_x = 89 + (i % 2) * 394;
                r_y = 115 + (i / 2) * 105;

                j = 1;
                max_y = 1;
                __setColor(app, 0x00FFFFFF);
                setShadowColor(app, 0);
                if (i == app.help_sub_idx) {
                    j |= 16384;
                    __setColor(app, 0x00FFFF00);
                }
                draw_win_cur_area(app, r_x, r_y, 376, 70, j, max_y, 100, 14 + i);
                if (japan)
                {
                    drawString_sub(app, get_pname_chg(app, help_head[i]), r_x + 200 - 12, r_y + 23, 9);
                } else {
                    drawString_sub(app, get_pname_chg(app, e_help_head[i]), r_x + 200 - 12, r_y + 23, 9);
                }
            }
            window_draw(app, 6, 8, 948, 74, KEY_DIR_2, 0, 100);
            __setColor(app, 0x00FFFFFF);
            setShadowColor(app, 0);
            for (i = 0; i < 2; i++) {
                if (japan)
                {
                    drawString_sub(app, get_pname_chg(app, help_head_setumei[app.help_sub_idx * 2 + i]), 480, KEY_DIR_2 + i * KEY_DIR_16, 9);
                } else {
                    drawString_sub(app, get_pname_chg(app, e_help_head_setumei[app.help_sub_idx * 2 + i]), 480, KEY_DIR_2 + i * KEY_DIR_16, 9);
                }
            }
        } else {
            int item_idx = (int)app.help_idx_sta / KEY_DIR_16;
            int loop_max2 = (int)app.help_idx_sta % KEY_DIR_16;
            drag_area_set(0, 4, 70, 863, 516, 0, 0, 0, 0, 0, 0, 0, 0);
            setClipPush();
            setClip(0, r_y, 960, 450);
            int max2 = KEY_DIR_1 + 1;
            if (loop_max2 == 0) {
                max2--;
            }
            int x = r_x;
            for (j = 0; j < max2; j++) {
                if (japan && j >= help[app.help_sub_idx].Length) {
                    break;
                }
                if (!japan && j >= e_help[app.help_sub_idx].Length) {
                    break;
                }
                int loop_max = 0;
                r_x = x;
                if ((japan && help[app.help_sub_idx][j + item_idx].Length > 0) ||
                    (!japan && e_help[app.help_sub_idx][j + item_idx].Length > 0)) {
                    __setColor(app, 0x00FFFFFF);
                    while ((japan && help[app.help_sub_idx][j + item_idx][loop_max] == '#') ||
                        (!japan && e_help[app.help_sub_idx][j + item_idx][loop_max] == '#')) {
                        if (japan)
                        {
                            limit = int.Parse(help[app.help_sub_idx][j + item_idx].Substring(loop_max + 1, 3));
                        } else {
                            limit = int.Parse(e_help[app.help_sub_idx][j + item_idx].Substring(loop_max + 1, 3));
                        }
                        if (help_ptn_tbl[limit][0] >= 0) {
                            draw_ptn(app, help_ptn_tbl[limit][0], help_ptn_tbl[limit][1], r_y + help_ptn_tbl[limit][2] - loop_max2);
                        }
                        loop_max += 4;
                    }
                    if ((japan && help[app.help_sub_idx][j + item_idx][loop_max] == '$') ||
                        (!japan && e_help[app.help_sub_idx][j + item_idx][loop_max] == '$')) {
                        limit = 1;
                        if (japan)
                        {
                            while (help[app.help_sub_idx][j + item_idx][loop_max + limit] != '$') {
                                limit++;
                                if (loop_max + limit >= help[app.help_sub_idx][j + item_idx].Length) {
                                    break;
                                }
                            }
                            limit = int.Parse(help[app.help_sub_idx][j + item_idx].Substring(loop_max + 1, limit - 1));
                        } else {
                            while (e_help[app.help_sub_idx][j + item_idx][loop_max + limit] != '$') {
                                limit++;
                                if (loop_max + limit >= e_help[app.help_sub_idx][j + item_idx].Length) {
                                    break;
                                }
                            }
                            limit = int.Parse(e_help[app.help_sub_idx][j + item_idx].Substring(loop_max + 1, limit - 1));
                        }
                        r_x += limit;
                        loop_max += limit + 1;
                    }
                    if ((japan && help[app.help_sub_idx][j + item_idx][loop_max] == '@') ||
                        (!japan && e_help[app.help_sub_idx][j + item_idx][loop_max] == '@')) {
                        if (japan)
                        {
                            limit = int.Parse(help[app.help_sub_idx][j + item_idx].Substring(loop_max + 1, 1));
                        } else {
                            limit = int.Parse(e_help[app.help_sub_idx][j + item_idx].Substring(loop_max + 1, 1));
                        }
                        __setColor(app, cols[limit]);
                        loop_max += 2;
                    }
                    if ((japan && help[app.help_sub_idx][j + item_idx][loop_max] == '*') ||
                        (!japan && e_help[app.help_sub_idx][j + item_idx][loop_max] == '*')) {
                        if (japan)
                        {
                            drawStringCenter(get_pname_chg(app, help[app.help_sub_idx][j + item_idx].Substring(loop_max + 1)), 480 - 1, r_y - loop_max2);
                        } else {
                            drawStringCenter(get_pname_chg(app, e_help[app.help_sub_idx][j + item_idx].Substring(loop_max + 1)), 480 - 1, r_y - loop_max2);
                        }
                    } else if ((japan && help[app.help_sub_idx][j + item_idx][loop_max] == '&') ||
                        (!japan && e_help[app.help_sub_idx][j + item_idx][loop_max] == '&')) {
                        limit = loop_max + 1;
                        StringBuilder sb = new StringBuilder();
                        if (japan)
                        {
                            for (; limit < help[app.help_sub_idx][j + item_idx].Length; limit++) {
                                if (help[app.help_sub_idx][j + item_idx][limit] == '%' && help[app.help_sub_idx][j + item_idx][limit + 1] == 'C') {
                                    _drawString(get_pname_chg(app, sb.ToString()), r_x, r_y - loop_max2);
                                    r_x += get_str_width(sb.ToString());
                                    sb.Length = 0;
                                    yy = int.Parse(help[app.help_sub_idx][j + item_idx].Substring(limit + 2, 1));
                                    __setColor(app, col_tbl[yy]);
                                    limit += 2;
                                } else {
                                    sb.Append(help[app.help_sub_idx][j + item_idx][limit]);
                                }
                            }
                        } else {
                            for (; limit < e_help[app.help_sub_idx][j + item_idx].Length; limit++) {
                                if (e_help[app.help_sub_idx][j + item_idx][limit] == '%' && e_help[app.help_sub_idx][j + item_idx][limit + 1] == 'C') {
                                    _drawString(get_pname_chg(app, sb.ToString()), r_x, r_y - loop_max2);
                                    r_x += get_str_width(sb.ToString());
                                    sb.Length = 0;
                                    yy = int.Parse(e_help[app.help_sub_idx][j + item_idx].Substring(limit + 2, 1));
                                    __setColor(app, col_tbl[yy]);
                                    limit += 2;
                                } else {
                                    sb.Append(e_help[app.help_sub_idx][j + item_idx][limit]);
                                }
                            }
                        }
                        if (sb.Length > 0) {
                            _drawString(get_pname_chg(app, sb.ToString()), r_x, r_y - loop_max2);
                        }
                    } else if (japan)
                    {
                        _drawString(get_pname_chg(app, help[app.help_sub_idx][j + item_idx].Substring(loop_max)), r_x, r_y - loop_max2);
                    } else {
                        _drawString(get_pname_chg(app, e_help[app.help_sub_idx][j + item_idx].Substring(loop_max)), r_x, r_y - loop_max2);
                    }
                }
                r_y += KEY_DIR_16;
            }
            setClipPop();
            if (japan)
            {
                draw_item_bar_analog(app, 910, 20 + 110, 382, help[app.help_sub_idx].Length * KEY_DIR_16, 450, app.help_idx_sta);
            }
            else
            {
                draw_item_bar_analog(app, 910, 20 + 110, 382, e_help[app.help_sub_idx].Length * KEY_DIR_16, 450, app.help_idx_sta);
            }
        }
    }

    private void menu_help_ret(GameLib app) {
        if (app.sys_menu_pha == 0) {
            app.selMnu = 7;
            sel_ctrl_sub_init(app, 2, app.selSys, 8, 4, 1);
            app.sub_cock_draw_cancel_flg = 0;
            app.genCnt = 0;
            kill_menu();
        } else {
            image_delete(app, KEY_DIR_26);
            app.sys_menu_pha = 0;
        }
    }

    private void menu_item_init(GameLib app) {
        app.sftKeyChg = 3;
        app.sftKeyChg2 = 0;
        app.have_item_list_max = 0;
        app.show_item_sel = 0;
        app.selGrp = 0;
        app.selSys = 0;
        app.itemIdx = 0;
        app.itemIdxSta = 0;
        app.player_max = (sbyte)player_num_get(app);
        item_list_make(app, 0);
        if (app.have_item_list_max > 0) {
            app.selSys = 1;
        }
        sel_ctrl_init(app, 1, app.selGrp, 5);
        GSYS.res_unload_req_flg = 1;
        app.genCnt = 0;

        menu_flick_init(app);
        page_window_touch_init(app);
        app.item_dust_flg = 0;

        app.genFlg = 0;
        add_menu(this.menu_item_ctrl, this.menu_item_draw, this.menu_item_ret);
    }
}
