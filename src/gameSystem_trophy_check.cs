/*
 * Keeps achievement tiers in step with play counters, builds the skill lists that menus read,
 * converts stored name codes to strings and back, fills player names into text, and draws minimap
 * markers. trophy_data_chk reads a counter from app.scr_hensu and writes a tier into app.scr_flg.
 * Around that write, the init, req and exec helpers record the old tier so that a rise awards each
 * newly reached achievement bit. use_skill_list_set refills app.have_item_list and
 * app.have_item_list_max for the caller to read afterwards. Names live in app.scr_flg from 1112 as
 * ten two-byte codes per character, indexing name_str_tbl, and name_str_set and name_data_set
 * convert between the two forms. mini_map_draw works out the visible window and hands it to
 * mini_map_write, while mini_map_parts_set fills rectangles for warps and event characters.
 */
using System;

public partial class gameSystem
{
    // Achievement bits, 64 of them (8 bytes in the save).
    sbyte[] game_center_save = new sbyte[8];

    // scr_hensu base of the level of attributes 0..2, 8 characters each.
    int[] zoku_lv_idx = new int[] { 896, 904, 912 };

    // First skill of each character's own skills, one entry past the last.
    int[] skill_start_tbl = new int[] { 138, 146, 154, 162, 170, 178, 186 };

    // Level from which otomon skill slots 8..13 open.
    sbyte[] otomon_skill_kaihou_lv_tbl = new sbyte[] { 1, 2, 3, 4, 5, 6 };

    // Name characters by code: A-Z 0-25, a-z 26-51, digits and marks 52-66 (one slot each), then
    // (two slots each) hiragana 67-147, katakana 148-228, Greek 229-252 and 253-276, symbols 277-321.
    string name_str_tbl = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!?-.&"
        + "あいうえおかきくけこさしすせそたちつてとなにぬねのはひふへほまみむめもやゆよらりるれろわをんがぎぐげござじずぜぞだぢづでどばびぶべぼぱぴぷぺぽぁぃぅぇぉっゃゅょゎ"
        + "アイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤユヨラリルレロワヲンガギグゲゴザジズゼゾダヂヅデドバビブベボパピプペポァィゥェォッャュョヮ"
        + "ΑΒΓΔΕΖΗΘΙΚΛΜΝΞΟΠΡΣΤΥΦΧΨΩαβγδεζηθικλμνξοπρστυφχψω"
        + "！？＃＄％＆＊＋－＝／＼＿～・：；，．＠＾｜（）［］｛｝＜＞「」『』【】♪☆★○●◎◇◆□";

    // Skill of jewels 62..99.
    short[] jewel_use_skill = new short[] {
        186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197, 198, 199, 200, 201, 202, 203, 204,
        205, 206, 207, 208, 209, 210, 211, 212, 213, 214, 215, 216, 217, 218, 219, 220, 221, 222, 223 };

    // Default names by character id (0..4 party, 10 and 33 the two guests).
    static string[] chr_name_tbl = new string[34] { "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

    /// <summary>
    /// Same layout as chr_name_tbl; get_chr_name reads this table instead when japan is false.
    /// </summary>
    static string[] e_chr_name_tbl = new string[34] { "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

    // Pending analytics / achievement check: stat flag, tier flag index and the tier before.
    int trppy_data_ana_ach_hidx = -1;
    /// <summary>
    /// scr_flg index of the tier flag recorded by tropy_data_analytics_achivement_req; it is read
    /// only while trppy_data_ana_ach_hidx is not -1.
    /// </summary>
    int trppy_data_ana_ach_fidx;
    /// <summary>
    /// Tier value the flag held before the update, or -1 when none was recorded, so that a change
    /// of tier can be detected.
    /// </summary>
    int trppy_data_ana_ach_fmem = -1;

    /// <summary>
    /// Re-evaluates tier flags from counters: idx -1 checks every stat in idx_list in order, and
    /// any other value checks only that stat. For each stat, the pending state is cleared and the
    /// counter is read. Stats with tiers call req before writing their flag, and exec then compares
    /// the new flag against the recorded one. A count below the lowest threshold leaves the flag as
    /// it was.
    /// </summary>
    private void trophy_data_chk(GameLib app, int idx)
    {
        int i, j, k, l;
        int chk_idx;
        // One pass when a single stat is asked for; widened to the whole list below when idx is
        // -1.
        int idx_max = 1;
        long num;
        // Stat indices visited by a full check (idx -1); the switch also accepts 1098 and 1100,
        // which do nothing.
        int[] idx_list = new int[]
        {
            1097, 1099, 1101,
            1003, 1012, 1009,
            1085, 1103, 1010,
            1105, 1079, 1005,
            1078, 1049, 1048,
        };

        if (idx == -1)
        {
            idx_max = idx_list.Length;
        }

        for(i = 0;i < idx_max;i++)
        {
            if (idx == -1)
            {
                chk_idx = idx_list[i];
            }
            else
            {
                chk_idx = idx;
            }

            // Cleared on every pass so that a stat with no tier flag (for example 1099) leaves
            // hidx at -1, and exec then sends and sets nothing for it.
            tropy_data_analytics_achivement_init(app);
            switch (chk_idx)
            {
                case 1097:  /* 総与ダメージ */
                    // Worked example: a total of 60000 fails the 100000 test and passes 50000, so
                    // flag 160 becomes 2; a total of 4000 leaves flag 160 untouched.
                    num = sint_get(app, app.scr_hensu, 1097);
                    // Must come before the flag is written so that fmem holds the previous tier,
                    // not the new one.
                    tropy_data_analytics_achivement_req(app, chk_idx, 160);
                    if (num >= 100000)
                    {
                        app.scr_flg[160] = 3;
                    }
                    else if (num >= 50000)
                    {
                        app.scr_flg[160] = 2;
                    }
                    else if (num >= 5000)
                    {
                        app.scr_flg[160] = 1;
                    }
                    break;
                // No work for this stat.
                case 1098:  /* 最高１ダメージ */
                    break;
                case 1099:  /* 被与ダメージ */
                    // No req call here, so this reading awards nothing.
                    num = sint_get(app, app.scr_hensu, 1099);
                    break;
                case 1100:  /* 最高被ダメージ */
                    break;
                case 1101:  /* 与回復量 */
                    num = sint_get(app, app.scr_hensu, 1101);
                    break;

                case 1003:
                    num = sint_get(app, app.scr_hensu, 1003);
                    break;
                case 1009:  /* 現在月桂樹 */
                    // Read straight from scr_hensu rather than through sint_get.
                    num = app.scr_hensu[1009];
                    break;
                case 1012:  /* 最大同時攻撃数 */
                    num = app.scr_hensu[1012];
                    // Tiers for flag 162 are at 10, 50 and 200 simultaneous attacks.
                    tropy_data_analytics_achivement_req(app, chk_idx, 162);
                    if (num >= 200)
                    {
                        app.scr_flg[162] = 3;
                    }
                    else if (num >= 50)
                    {
                        app.scr_flg[162] = 2;
                    }
                    else if (num >= 10)
                    {
                        app.scr_flg[162] = 1;
                    }
                    break;
                case 1103:  /* ５文字以上のコンボ解放数 */
                    num = sint_get(app, app.scr_hensu, 1103);
                    // Tiers for flag 163 are at 10000, 100000 and 999999.
                    tropy_data_analytics_achivement_req(app, chk_idx, 163);
                    if (num >= 999999)
                    {
                        app.scr_flg[163] = 3;
                    }
                    else if (num >= 100000)
                    {
                        app.scr_flg[163] = 2;
                    }
                    else if (num >= 10000)
                    {
                        app.scr_flg[163] = 1;
                    }
                    break;
                case 1010:  /* 必殺技でトドメくん */
                    num = sint_get(app, app.scr_hensu, 1010);
                    break;
                case 1105:  /* アイテム使ってゴハンゴハン */
                    num = app.scr_hensu[1105];
                    j = 0;
                    for (k = 0; k < map_item_max_tbl.Length; k++)
                    {
                        for (l = 0; l < map_item_max_tbl[k].Length; l++)
                        {
                            if (map_item_max_tbl[k][l] > 0)
                            {
                                j += map_item_max_tbl[k][l];
                            }
                        }
                    }
                    // Tiers for flag 161 come from the scr_hensu[1105] count at 50, 100 and 280.
                    tropy_data_analytics_achivement_req(app, chk_idx, 161);
                    if (num >= 280)
                    {
                        app.scr_flg[161] = 3;
                    }
                    else if (num >= 100)
                    {
                        app.scr_flg[161] = 2;
                    }
                    else if (num >= 50)
                    {
                        app.scr_flg[161] = 1;
                    }
                    break;
                case 1079:  /* クイーン撃破回数 */
                    // This counter is read through sint_get2, which is given three scr_hensu
                    // indices.
                    num = sint_get2(app, app.scr_hensu, 1079,1080,1081);
                    break;
                case 1005:  /* 御魔撃破回数 */
                    num = sint_get(app, app.scr_hensu, 1005);
                    break;
                case 1085:  /* 七王撃破回数 */
                    num = sint_get(app, app.scr_hensu, 1085);
                    break;
                case 1078:  /* ヤマタノオロチ撃破回数 */
                    num = app.scr_hensu[1078];
                    // Tiers for flag 164 are at 10, 100 and 999 defeats.
                    tropy_data_analytics_achivement_req(app, chk_idx, 164);
                    if (num >= 999)
                    {
                        app.scr_flg[164] = 3;
                    }
                    else if (num >= 100)
                    {
                        app.scr_flg[164] = 2;
                    }
                    else if (num >= 10)
                    {
                        app.scr_flg[164] = 1;
                    }
                    break;
                case 1049:  /* ヤマタノオロチ８体同時撃破回数 */
                    num = app.scr_hensu[1049];
                    // Only two tiers here (10 and 100), matching the two achievement bits reserved
                    // for 1049 in tropy_data_achivement_exec.
                    tropy_data_analytics_achivement_req(app, chk_idx, 165);
                    if (num >= 100)
                    {
                        app.scr_flg[165] = 2;
                    }
                    else if (num >= 10)
                    {
                        app.scr_flg[165] = 1;
                    }
                    break;
                case 1048:
                    num = app.scr_hensu[1048];
                    // Two tiers as well, matching bits 27 and 28.
                    tropy_data_analytics_achivement_req(app, chk_idx, 166);
                    if (num >= 100)
                    {
                        app.scr_flg[166] = 2;
                    }
                    else if (num >= 10)
                    {
                        app.scr_flg[166] = 1;
                    }
                    break;
            }

            // Runs once per stat, right after its flag may have changed, so several stats can
            // award in one full check.
            tropy_data_analytics_achivement_exec(app);
        }
    }

    /// <summary>
    /// Resets the pending record; exec acts only if req is called after this.
    /// </summary>
    private void tropy_data_analytics_achivement_init(GameLib app)
    {
        trppy_data_ana_ach_hidx = -1;
        trppy_data_ana_ach_fmem = -1;
    }

    /// <summary>
    /// Records which stat is being checked (hidx), which flag holds its tier (fidx), and that
    /// flag's current low byte (fmem) before trophy_data_chk overwrites it.
    /// </summary>
    private void tropy_data_analytics_achivement_req(GameLib app, int hidx, int fidx)
    {
        trppy_data_ana_ach_hidx = hidx;
        trppy_data_ana_ach_fidx = fidx;
        trppy_data_ana_ach_fmem = app.scr_flg[fidx] & 255;
    }

    /// <summary>
    /// Analytics is sent before achievements; both read the same pending record and leave it as it
    /// is.
    /// </summary>
    private void tropy_data_analytics_achivement_exec(GameLib app)
    {
        tropy_data_analytics_exec(app);
        tropy_data_achivement_exec(app);
    }

    /// <summary>
    /// Looks up the pending stat in idx_change. When the tier flag has changed and is nonzero,
    /// sends the analytics index for that tier: column 1 plus tier minus one. The table ends in a
    /// {-1, -1} row, and the loop breaks after the first send.
    /// </summary>
    private void tropy_data_analytics_exec(GameLib app)
    {
        int i;
        int num;
        int idx;
        int[][] idx_change = new int[][]
        {
            new int[]{-1, -1},
        };
        
        if (trppy_data_ana_ach_hidx != -1)
        {
            for (i = 0; i < idx_change.Length; i++)
            {
                if (idx_change[i][0] == trppy_data_ana_ach_hidx)
                {
                    // Masked to 0..255 the same way fmem was, so both values compare on the same
                    // scale.
                    num = app.scr_flg[trppy_data_ana_ach_fidx] & 255;
                    if (trppy_data_ana_ach_fmem != num && num > 0)
                    {
                        idx = idx_change[i][1] + num - 1;
                        analytics_send_idx(app, idx, 1);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps each tiered stat to the first achievement bit of its tiers: bits 10 to 12 for 1097, 13
    /// to 15 for 1105, and so on, with 25, 26 for 1049 and 27, 28 for 1048. On a rise to tier n,
    /// any lower tier bits not yet set in game_center_save are awarded first, then bit base+n-1.
    /// </summary>
    private void tropy_data_achivement_exec(GameLib app)
    {
        int i, j;
        int num;
        int idx;
        int[][] idx_change = new int[][]
        {
            new int[]{1097, 10},
            new int[]{1105, 13},
            new int[]{1012, 16},
            new int[]{1103, 19},
            new int[]{1078, 22},
            new int[]{1049, 25},
            new int[]{1048, 27},

            new int[]{-1, -1},
        };

        // Nothing pending (hidx -1) means this stat has no tier, so no achievement is set.
        if (trppy_data_ana_ach_hidx != -1)
        {
            for (i = 0; i < idx_change.Length; i++)
            {
                if (idx_change[i][0] == trppy_data_ana_ach_hidx)
                {
                    num = app.scr_flg[trppy_data_ana_ach_fidx] & 255;
                    // A tier that is unchanged, or still 0, awards nothing, so repeated checks do
                    // not set the trophy again.
                    if (trppy_data_ana_ach_fmem != num && num > 0)
                    {
                        // Example: stat 1097 moving to tier 3 gives idx 10+3-1 = 12; j then runs
                        // over 0 and 1, so bits 10 and 11 are set first if they are missing.
                        idx = idx_change[i][1] + num - 1;
                        for (j = 0; j < num - 1; j++)
                        {
                            // Checks the saved bit so that only tiers never awarded before are
                            // passed to scr_trophy_set.
                            if (bit_data_get(game_center_save, (idx_change[i][1] + j), KEY_DIR_21) == 0)
                            {
                                scr_trophy_set(app, 0, idx_change[i][1] + j);
                            }
                        }
                        scr_trophy_set(app, 0, idx);
                        // Each stat appears once in the table, so the search stops at the first
                        // match.
                        break;
                    }
                }
            }
        }
    }
    
    /************************/
    /*  使用スキルリストセット  */
    /***********************/
    private void use_skill_list_set(GameLib app, int zoku,int chr,int mode)
    {
        // Clears app.have_item_list and fills it with skill ids for character chr; mode picks the
        // filter, and the first branch whose test matches wins. For chr 0..5, modes up to 2 filter
        // by the attribute bits in zoku and by attribute level. Mode 4 lists technique skills
        // 0..113, and mode 5 lists only 72..113. Other branches cover each character's own skills,
        // jewel skills and combo setup, and any mode matching no test falls to the last branch.
        // chr 6 lists otomon skills; any other chr leaves the list empty.
        int i, j, k, max; 
        // Usable level per attribute, indexed by the attribute ids held in the character's slots;
        // it stays -1 for attributes the character does not have.
        int[] zoku_lv = new int[]{-1,-1,-1,-1,-1};

        // Every call starts from an empty list, and entries are appended at have_item_list_max.
        app.have_item_list_max = 0;

	    // scr_hensu[864+chr*4 .. 867+chr*4] hold the character's four attribute slots, with -1
	    // marking an empty slot in 865..867.
	    if( chr >= 0 && chr < 6 ){
		    if( mode <= 2 ){
                // Slot 865: the stored level for that attribute (zoku_lv_idx base plus chr) plus
                // one, capped by scr_hensu[840+chr]. Example: stored level 4 gives 5, and a cap of
                // 3 lowers it to 3.
                if( app.scr_hensu[865+chr*4] != -1 ){
				    zoku_lv[(int)app.scr_hensu[865+chr*4]] = app.scr_hensu[zoku_lv_idx[(int)app.scr_hensu[865+chr*4]]+chr];
				    zoku_lv[(int)app.scr_hensu[865+chr*4]]++;
				    if( zoku_lv[(int)app.scr_hensu[865+chr*4]] > app.scr_hensu[840+chr] ){
					    zoku_lv[(int)app.scr_hensu[865+chr*4]] = app.scr_hensu[840+chr]; 
				    } 
			    }
                if( app.scr_hensu[866+chr*4] != -1 ){
				    zoku_lv[(int)app.scr_hensu[866+chr*4]] = app.scr_hensu[zoku_lv_idx[(int)app.scr_hensu[866+chr*4]]+chr];
				    zoku_lv[(int)app.scr_hensu[866+chr*4]]++;
                    // The cap at scr_hensu[848+chr] applies only when this slot holds a different
                    // attribute from slot 865, or when its cap is above slot 865's cap.
                    if (app.scr_hensu[866 + chr * 4] != app.scr_hensu[865 + chr * 4] ||
                        app.scr_hensu[848 + chr] > app.scr_hensu[840 + chr])
                    {
                        if (zoku_lv[(int)app.scr_hensu[866 + chr * 4]] > app.scr_hensu[848 + chr])
                        {
                            zoku_lv[(int)app.scr_hensu[866 + chr * 4]] = app.scr_hensu[848 + chr];
                        }
                    } 
				}
                if( app.scr_hensu[867+chr*4] != -1 ){
				    zoku_lv[(int)app.scr_hensu[867+chr*4]] = app.scr_hensu[zoku_lv_idx[(int)app.scr_hensu[867+chr*4]]+chr];
				    zoku_lv[(int)app.scr_hensu[867+chr*4]]++;
                    // Slot 867 is capped by scr_hensu[856+chr] when its attribute is in neither
                    // earlier slot, or when it shares one and its cap is above that slot's cap.
                    if (((app.scr_hensu[867 + chr * 4] != app.scr_hensu[865 + chr * 4] &&
                         app.scr_hensu[867 + chr * 4] != app.scr_hensu[866 + chr * 4]) ||
                         (app.scr_hensu[867 + chr * 4] == app.scr_hensu[865 + chr * 4] &&
                          app.scr_hensu[856 + chr] > app.scr_hensu[840 + chr]) ||
                          (app.scr_hensu[867 + chr * 4] == app.scr_hensu[866 + chr * 4] &&
                           app.scr_hensu[856 + chr] > app.scr_hensu[848 + chr])))
                    {
                        if (zoku_lv[(int)app.scr_hensu[867 + chr * 4]] > app.scr_hensu[856 + chr])
                        {
                            zoku_lv[(int)app.scr_hensu[867 + chr * 4]] = app.scr_hensu[856 + chr];
                        } 
                    }
                }

                // Slot 864 is written last, as stored level plus one with no cap, so it replaces
                // any earlier value for the same attribute; this slot is not checked for -1.
                zoku_lv[(int)app.scr_hensu[864+chr*4]] = app.scr_hensu[zoku_lv_idx[(int)app.scr_hensu[864+chr*4]] + chr] + 1;

                // Equipment check 257 sets the three attribute levels to KEY_DIR_ANA_ALL;
                // zoku_lv[3] is not touched here.
                if ( chr_soubi_chk( app, get_party_idx(app,chr), 257 ) != 0 ){
                    zoku_lv[0] = KEY_DIR_ANA_ALL;
                    zoku_lv[1] = KEY_DIR_ANA_ALL;
                    zoku_lv[2] = KEY_DIR_ANA_ALL;
                }
                // Runs after the block above, so a character with both kinds of equipment ends
                // with 99.
                if (chr_soubi_chk(app, get_party_idx(app, chr), SYS_KEY_BUTTON_ON) != 0 ||
                    chr_soubi_chk(app, get_party_idx(app, chr), 258) != 0){
                    zoku_lv[ 0] = 99;
                    zoku_lv[ 1] = 99;
                    zoku_lv[ 2] = 99;
		        }
		        // Bit i of zoku selects the skill range skl_start_tbl[i] to
		        // skl_start_tbl[i]+skl_max_tbl[i]-1 for attribute i.
		        for( i = 0; i < 4; i++ )
                {
                    if ((zoku & (1 << i)) != 0)
                    {
				        j = skl_start_tbl[i];
				        max = j + skl_max_tbl[i];
				        for( ; j < max; j++ ){
						    // Learned test: a per-character bit field starting at
						    // 602+chr*KEY_DIR_1, where skill j is bit j+1.
						    if( sint_bit_get( app, app.scr_hensu,602+chr*KEY_DIR_1,KEY_DIR_1,j+1 ) != 0 ){
							    // Column 6 of skill_data_tbl is the level a skill needs; mode 2
							    // skips this test.
							    if( zoku_lv[i] >= skill_data_tbl[j][6] || mode == 2 ){
								    // Mode 1 also requires column 2 to be below KEY_DIR_SC_UP,
								    // while modes 0 and 2 keep every skill that passes; a negative
								    // mode reaches here and adds nothing.
								    if(  mode == 2 || ( mode == 1 && skill_data_tbl[j][2] < KEY_DIR_SC_UP ) || mode == 0 ){
									    app.have_item_list[app.have_item_list_max++] = (short)j;
								    } 
							    }
						    }
					    }
				    }
			    }
            }else if( mode == 4 ){      /* 戦技リスト用 */
		        // Mode 4 lists learned skills 0..113 whose column 2 is below KEY_DIR_SC_UP, with
		        // no attribute or level test.
		        for(j = 0 ;j < 114 ;j ++ ){
                    if ((sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, j + 1) != 0) && 
                        (skill_data_tbl[j][2] < KEY_DIR_SC_UP))
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)j;
				    } 
			    } 
            }else if( mode == 5 ){      /* 戦技リスト用(新戦技のみ) */
		        // Same test as mode 4, but only from skill 72 up.
		        for(j = 72 ;j < 114 ;j ++ ){
                    if ((sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, j + 1) != 0) && 
                        (skill_data_tbl[j][2] < KEY_DIR_SC_UP))
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)j;
				    } 
			    } 
		    } else if (mode >= 9 && mode <= KEY_DIR_SC_DN){ 
                // mode-9 picks one character's range from skill_start_tbl, which ends at the next
                // entry. Example: mode 10 lists learned skills 146..153.
                for (j = skill_start_tbl[mode-9]; j < skill_start_tbl[mode-9+1]; j++){
                    if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, j + 1) != 0)
                    {
                            app.have_item_list[app.have_item_list_max++] = (short)j;
                    }
                }    
		    }else if( mode == 14 ){     /* 宝珠スキル使用リスト用 */
		        // Jewels 62..99 map through jewel_use_skill[i-62]; for example jewel 62 adds skill
		        // 186. The list holds the mapped skill, not the jewel.
		        for( i = 62; i < 100; i++ ){
				    if( chk_jewel_set( app, chr, i, 0 ) != 0 ){
					    app.have_item_list[app.have_item_list_max++] = jewel_use_skill[i-62];
				    } 
			    } 
		    }else if( mode == KEY_DIR_1 ){     /* 属性拡張スキル使用リスト用 */
                // Same skill range 186..223, selected here by the learned bit instead of by jewel.
                for (j = 186; j < 224; j++)
                {
                    if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, j + 1) != 0)
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)j;
                    }
                }
		    }else if( mode == KEY_DIR_2 ){
                // This branch builds no list, so have_item_list_max stays 0. It refreshes combo
                // data, names all six combo slots of chr, and stores their count.
                bskill_data_chk( app );
                for (i = 0; i < 6; i++)
                {
                    bcom_name_set(app, chr, i);
                }

                app.bcombo_save_max = (sbyte)bcom_set_max_get( app, chr );
		    }else if( mode == KEY_DIR_3 ){
                // Lists every skill in the selected attribute ranges, learned ones as their id and
                // unlearned ones as the negated id, so a menu can show locked entries.
                for (i = 0; i < 4; i++)
                {
                    if ((zoku & (1 << i)) != 0)
                    {
				        j = skl_start_tbl[i];
				        max = j + skl_max_tbl[i];
				        for( ; j < max; j++ ){
                            if( sint_bit_get( app, app.scr_hensu,602+chr*KEY_DIR_1,KEY_DIR_1,j+1 ) != 0 ){
						        app.have_item_list[app.have_item_list_max++] = (short)j;
					        }else{
						        app.have_item_list[app.have_item_list_max++] = (short)(j*-1);
					        }
				        }
				    }
			    }
		    }else if( mode == KEY_DIR_4 ){
                // Here zoku is used as an index into skill_start_tbl, not as bits, so it must be
                // 0..5. Unlearned skills are negated as in the branch above.
                for (j = skill_start_tbl[zoku]; j < skill_start_tbl[zoku+1]; j++)
                {
                    if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, j + 1) != 0)
                    {
					    app.have_item_list[app.have_item_list_max++] = (short)j;
				    }else{
					    app.have_item_list[app.have_item_list_max++] = (short)(j*-1);
				    }
			    }

                // Skills 112 and 113 are appended only when learned, with no negated placeholder.
                for (j = 112; j < 114; j++)
                {
                    if (sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, j + 1) != 0)
                    {
					    app.have_item_list[app.have_item_list_max++] = (short)j;
				    }
			    }
		    }else{      /* オールスキルリスト用 */
		        // Any other mode lists every learned skill from 72 to 113 with no type filter.
		        for(j = 72 ;j < 114 ;j ++ ){
                    if ((sint_bit_get(app, app.scr_hensu, 602 + chr * KEY_DIR_1, KEY_DIR_1, j + 1) != 0))
                    {
                        app.have_item_list[app.have_item_list_max++] = (short)j;
				    } 
			    } 
		    }
	    }else if( chr == 6 ){ 
            // Otomon skill slots 8..13 of the otomon at scr_hensu[249]. A slot is open when it
            // holds a skill (not -1) and scr_hensu[739]+1 reaches the level in
            // otomon_skill_kaihou_lv_tbl. Example: slot 10 needs scr_hensu[739] of 2 or more.
            for (i = 8; i < 14; i++)
            {
                if ((otomon_para_get(app, app.scr_hensu[249], i) != -1) &&
                    ((app.scr_hensu[739] + 1) >= otomon_skill_kaihou_lv_tbl[i - 8]))
                {
					app.have_item_list[app.have_item_list_max++] = (short)otomon_para_get(app,app.scr_hensu[249],i);
				}else if( mode == KEY_DIR_3 ){ 
					app.have_item_list[app.have_item_list_max++] = (short)((i-8)*-1);
				}else break;
			}
            
		    // In battle, when the otomon's equipment effect 159 is present and the current
		    // action's type is 2, the action's skill at main_koudou_data[0,3] is added so it stays
		    // selectable.
		    if( app.battle_flg && soubi_kouka_chk( app, btl_area_chr_get( app, app.btl_chr_area[btl_tidx_get( app, chr )]-3 ), 159 ) != 0 && app.main_koudou_data[0,1] == 2 ){
                if (app.main_koudou_data[0, 3] < KEY_DIR_SHARP)
                {
                    // Linear search; i equal to have_item_list_max afterwards means the skill is
                    // not yet in the list.
                    for (i = 0; i < app.have_item_list_max; i++)
                    {
                        if (app.have_item_list[i] == app.main_koudou_data[0, 3])
                        {
                            break;
                        }
                    }

                    if (i == app.have_item_list_max)
                    {
                        app.have_item_list[app.have_item_list_max++] = app.main_koudou_data[0, 3];
                    }
                }
            }
        }
    }

    /************************************/
    /*  名前文字列を感嘆符をプレイヤー名にセット */
    /************************************/
    private string get_pname_chg( GameLib app, string name )
    {
        // Copies name one character at a time. "%P<d>" becomes app.ply_name_tbl[d] for d below 8,
        // and "%I<d>" becomes the name of party member d, looked up through scr_hensu[269+d], when
        // d is below player_max. Empty input returns an empty string. Example: "%P0" followed by
        // text gives ply_name_tbl[0] and then that text.
        System.Text.StringBuilder new_name = new System.Text.StringBuilder();
        string new_name2 = string.Empty;
	    string tmp;
        int chr_idx = -1;

        if( name != string.Empty )
        {
            int index;
            int size = name.Length;
            for(index = 0;index < size; index++)
            {
                tmp = name.Substring(index, 1);
      		    // After %, index points at the marker letter. An unknown letter steps back so that
      		    // "%" is appended and the letter is read as ordinary text next time.
      		    if( tmp == "%" ){
				    index++;
                    switch (name[index])
                    {
                        case ('P'):     /* プレイヤー名 */
                            index++;
                            try
                            {
                                // A non-digit, or "%P" at the end of the text (Substring throws),
                                // lands in the catch.
                                chr_idx = int.Parse(name.Substring(index, 1));
                            }
                            catch (Exception)
                            {
                                chr_idx = -1;
                                // Stepping back two makes the loop append "%" and then read the P
                                // and what follows as ordinary text.
                                index -= 2;
                            }
						    // A digit of 8 or 9 leaves tmp as "%", so "%P9" comes out as a lone
						    // "%".
						    if( chr_idx != -1 &&  chr_idx < 8 ){
							    tmp = app.ply_name_tbl[chr_idx];
						    } 
						    break;
                        case ('I'):
                            index++;
                            try
                            {
                                chr_idx = int.Parse(name.Substring(index, 1));
                            }
                            catch (Exception)
                            {
                                chr_idx = -1;
                                index -= 2;
                            }
                            if (chr_idx != -1 && chr_idx < app.player_max )
                            {
                                // The digit is a party position; scr_hensu[269+d] turns it into
                                // the ply_name_tbl index.
                                chr_idx = app.scr_hensu[269 + chr_idx];
						        tmp = app.ply_name_tbl[chr_idx];
					        }
						    break;
				        default:index--;break; 
                    }
				} 
			    new_name.Append(tmp);
		    } 
            new_name2 = new_name.ToString();
        }
	    return new_name2; 
    }

    private string get_sav_pname_chg( GameLib app, string name, int slot )
    {
        // Same scan as get_pname_chg, but it handles only %P and takes names from the save slot's
        // copy, app.sav_tmp_dat_name[slot].
        System.Text.StringBuilder new_name = new System.Text.StringBuilder();
        string new_name2 = string.Empty;
	    string tmp;
        int chr_idx = -1;

        if (name != string.Empty)
        {
            int index;
            int size = name.Length;
            for (index = 0; index < size; index++)
            {
                tmp = name.Substring(index, 1);	
      		 
                if( tmp == "%" ){
				    index++;
                    switch (name[index])
                    {
                        case ('P'):     /* プレイヤー名 */
                            index++;
                            // Unlike get_pname_chg there is no try here, so the text must have a
                            // digit right after %P.
                            chr_idx = int.Parse(name.Substring(index, 1));
                            if (chr_idx < 8)
                            {
                                tmp = app.sav_tmp_dat_name[slot][chr_idx];
                            }
                            break;
                        default: index--; break; 
				    } 
			    }
			    new_name.Append(tmp);
		    } 
            new_name2 = new_name.ToString();
        }
	    return new_name2; 
    }

    /************************************/
    /*  キャラIDからキャラ名取得            */
    /***********************************/
    private string get_chr_name( GameLib app, int chr_no )
    {
	    // Ids below 5 read ply_name_tbl directly. Outside battle, id 10 maps to name slot 5 and
	    // KEY_DIR_19 to slot 6. In battle, id 6 is the current otomon (scr_hensu[249]). Every
	    // other id reads the default name table, with %P markers filled in.
	    string new_name;

	    if( chr_no < 5 ){
		    return app.ply_name_tbl[chr_no];
	    }else if( !app.battle_flg ){
            if (chr_no == 10)
            {
                return app.ply_name_tbl[5];
            }
            else if (chr_no == KEY_DIR_19)
            {
                return app.ply_name_tbl[6];
            }
        }else if( chr_no == 6 ){
            if (japan){
                return get_pname_chg(app, otomon_name[app.scr_hensu[249]]);
            }else{
                return get_pname_chg(app, e_otomon_name[app.scr_hensu[249]]);
            }
		}

        // Reached by ids that no branch above returned for, including ids 10 and KEY_DIR_19 during
        // battle.
        if (japan)
        {
            new_name = get_pname_chg(app, chr_name_tbl[chr_no]);
        }
        else
        {
            new_name = get_pname_chg(app, e_chr_name_tbl[chr_no]);
        }

        return new_name;
    }

    /************************************/
    /*  ログからプレイヤー名取得            */
    /***********************************/
    private void name_str_set( GameLib app, int chr_no )
    {
        // Rebuilds ply_name_tbl[chr_no] from ten code slots of two bytes each, low byte first,
        // starting at 1112+chr_no*20.
        int i;
        int char_idx = 1112 + chr_no * 10 * 2;
        short data_code;

        app.ply_name_tbl[chr_no] = string.Empty;
        for(i = 0;i < 10;i++)
        {
            // Both bytes are masked before they are combined, so an empty slot (both bytes -1)
            // becomes 0xFFFF, which the short cast turns into -1.
            data_code = (short)((app.scr_flg[char_idx + (i * 2)] & 255) |
                ((app.scr_flg[(char_idx + (i * 2)) + 1] & 255)) << 8);
            if( data_code != -1 )
            {
                app.ply_name_tbl[chr_no] += name_str_tbl[data_code];
                // Codes of 67 and up take two slots, so the next slot is skipped. Example: a
                // code-70 character in slot 0 means the next character is read from slot 2.
                if (data_code >= 67)
                {
                    i++;
                }
            }
        }
    }
    
    /************************************/
    /*  プレイヤー名前からログ取得              */
    /***********************************/
    private void name_data_set(GameLib app, string name, int chr_no)
    {
        // Writes name as codes into the same 20 bytes that name_str_set reads.
        int i;
        int n = 0;
        int data;
        int char_idx = 1112 + chr_no * 10 * 2;
        // All ten slots are cleared to -1 first, so a shorter name leaves no stale characters
        // behind.
        for (i = 0; i < 10; i++){
            app.scr_flg[char_idx + (i * 2)] = -1;
            app.scr_flg[char_idx + (i * 2) + 1] = -1;
        }

        int name_size = name.Length;
        for (i = 0; i < name_size; i++)
        {
            // Stops once ten slots are used; a two-slot character written at slot 9 still fits,
            // because each slot is two bytes.
            if (n >= 10){
                break;
            }

            // Characters that are not in name_str_tbl give -1 and are dropped, using no slot.
            // Example: "AB" stores codes 0 and 1 in slots 0 and 1.
            data = name_str_tbl.IndexOf(name[i].ToString());

            if (data >= 0)
            {
                // Low byte first and high byte second, the order name_str_set rebuilds.
                app.scr_flg[(char_idx + (n * 2))] = (sbyte)(data&255);
                app.scr_flg[(char_idx + (n * 2)) + 1] = (sbyte)((data >> 8)&255);
                n++;
                // Matches name_str_set: a code of 67 or more also uses the following slot.
                if (data >= 67)
                {
                    n++;
                }
            }
        }
    }

    /************************************/
    /*  クエスト説明文字列を感嘆符をプレイヤー名にセット */
    /************************************/
    private string get_quest_setumei_chg( GameLib app, string name )
    {
        // Same %P scan as get_sav_pname_chg, but names come from the live ply_name_tbl; a digit
        // must follow %P because the parse is not guarded.
        System.Text.StringBuilder new_name = new System.Text.StringBuilder();
        string new_name2 = string.Empty;
	    string tmp;
	    int chr_idx = 0;

        if (name != string.Empty)
        {
            int index;
            int size = name.Length;
            for (index = 0; index < size; index++)
            {
                tmp = name.Substring(index, 1);

                if (tmp == "%")
                {
                    index++;
                    switch (name[index])
                    {
                        case ('P'):     /* プレイヤー名 */
                            index++;
                            chr_idx = int.Parse(name.Substring(index, 1));
                            if (chr_idx < 8)
                            {
                                tmp = app.ply_name_tbl[chr_idx];
                            }
                            break;
                        default: index--; break;
                    }
                }
                new_name.Append(tmp);
            }

            new_name2 = new_name.ToString();
        }
        return new_name2;
    }

    /************************************/
    /* チュートリアル文字列を感嘆符をプレイヤー名にセット */
    /*********************************/
    private string get_tut_pname_chg( GameLib app, string name )
    {
        // Replaces "&P<d>" in tutorial text with player name d. The name is shown only when
        // title_jump is 0, d is at most scr_hensu[KEY_DIR_17], and d is below 6; otherwise the
        // question-mark text for the current language is used.
        System.Text.StringBuilder new_name = new System.Text.StringBuilder();
        string new_name2 = string.Empty;
        string tmp;
        int chr_idx = 0;

        if (name != string.Empty)
        {
            int index;
            int size = name.Length;
            for (index = 0; index < size; index++)
            {
                tmp = name.Substring(index, 1);
      		 
                // Every "&" is replaced, whatever follows it; the character after "&" is consumed
                // even when it is not P.
                if( tmp == "&" ){
				    index++;
                    // Without a P, chr_idx keeps the value from an earlier marker, or 0 at the
                    // start.
                    if (name[index] == 'P'){     /* プレイヤー名 */
					    index++;
                        chr_idx = int.Parse(name.Substring(index, 1));
				    } 
				    if( app.title_jump == 0 && chr_idx <= app.scr_hensu[KEY_DIR_17] ){
					    if( chr_idx < 6 ){
						    tmp = app.ply_name_tbl[chr_idx];
					    }else if( japan ){ 
						    tmp = "？？？";
					    }else{ 
						    tmp = "???"; 
					    } 
				    }else if( japan ){ 
					    tmp = "？？？";
				    }else{ 
					    tmp = "???";
                    } 
			    } 
			    new_name.Append(tmp);
		    } 
		    new_name2 = new_name.ToString();
        }
	    return new_name2; 
    }
    
    /********************/
    /* ミニマップ表示   */
    /******************/
    private void mini_map_draw( GameLib app )
    {
	    // Works out the minimap window and hands it to mini_map_write. The window starts at the
	    // scroll minimum and spans the full scroll range in 60-unit steps, limited to the map's
	    // size in cells. Drawing is skipped when sys_save[65] is 0 or an effect is drawing.
	    int px,py,sx,sy,ox,oy,ex,ey,mixs,miys;
	    int[][] wall_mini_pixcel_ptn = new int[][]
	    {
		    new int[]{12,148},
		    new int[]{12,148},
		    new int[]{12,148},
		    new int[]{12,148},
	    };

        int[][] scr_ptn = new int[][]
		{
			new int[]{-1, 0, 3,-1},
			new int[]{ 3, 2,-1,-1},
			new int[]{ 1,-1,-1, 2},
			new int[]{-1,-1, 1, 0},
		};
        
	    sx = app.scr_x - ((screen_width + 60 - 1) / 60) / 2 * 60;
	    sy = app.scr_y - ((screen_height + 60 - 1) / 60) / 2 * 60;
	    ox = ((screen_width + 60 - 1) / 60) / 2 * 4 * 60;
	    oy = ((screen_height + 60 - 1) / 60) / 2 * 4 * 60;
	    px = ((screen_width + 60 - 1) / 60) / 2 * 4;
	    py = ((screen_height + 60 - 1) / 60) / 2 * 4;

	    // The window origin is the scroll minimum, and its size is the whole scroll range; px and
	    // py count 60-unit steps across it.
	    sx = app.scr_min_x;
	    sy = app.scr_min_y;
	    ox = app.scr_max_x - sx;
	    oy = app.scr_max_y - sy;
	    px = ox / 60;
	    py = oy / 60;

	    // Keeps sx between scr_min_x and scr_max_x-ox, using the minimum when that upper bound is
	    // negative or below the minimum; the y block below does the same.
	    if( sx < app.scr_min_x ) sx = app.scr_min_x;
	    else if( sx > app.scr_max_x - ox ){
            if (app.scr_max_x - ox < 0){
                sx = app.scr_min_x;
            }else if ((app.scr_max_x - ox) < app.scr_min_x){
                sx = app.scr_min_x;
            }else{
                sx = app.scr_max_x - ox;
            }
        }

	    if( sy < app.scr_min_y ) sy = app.scr_min_y;
	    else if( sy > app.scr_max_y - oy ){
            if (app.scr_max_y - oy < 0){
                sy = app.scr_min_y;
            }else if ((app.scr_max_y - oy) < app.scr_min_y){
                sy = app.scr_min_y;
            }else{
                sy = app.scr_max_y - oy;
            }
        }

	    // From here ox and oy are the drawing offset handed to mini_map_write, not the window
	    // size.
	    ox = oy = 0;

	    ex = px;
	    ey = py;

	    // Limits the cell count to the map span. Example: span 600 and cell size 30 allow 20, so a
	    // px of 10 stays 10.
	    if( ( app.scr_max_x - app.scr_min_x ) / app.map_cel_size < ex ){
		    ex = ( app.scr_max_x - app.scr_min_x ) / app.map_cel_size;
	    }
	    if( ( app.scr_max_y - app.scr_min_y ) / app.map_cel_size < ey ){
		    ey = ( app.scr_max_y - app.scr_min_y ) / app.map_cel_size;
	    }

        // Counts down on every call, including calls that return before drawing.
        if (app.mini_map_wait > 0)
        {
            app.mini_map_wait--;
        }

        if ((app.sys_save[65] == 0) || (app.efe_draw_flg != 0))
        {
            return;
        }
	    
	    // The screen offset is negated so that the minimap stays put while the screen shifts.
	    mixs = -screen_ofx;
	    miys = -screen_ofy;

	    mini_map_write( app,app.map_rewrite_flg, sx, sy, ex, ey, mixs, miys, ox, oy);
    }
    
    /********************/
    /* ミニマップパーツセット */
    /********************/
    private void mini_map_parts_set( GameLib app, int sx, int sy, int size_x, int size_y, int map_px, int map_py, int ofx, int ofy )
    {
        // Draws a filled rectangle for each active warp and for each active event character of
        // type KEY_DIR_SC_UP, clipped to the window from (sx, sy) of size_x by size_y and moved to
        // (ofx, ofy). Minimap units are three per map cell.
        int i;
        int x, y;
        int x1, y1;
        int wp_areaa;

	    for(i = 0 ;i < app.worp_chr_cnt;i++ ){
		    if( app.worp_flg[i] != 0 ){
                // Example: worp_x 95 with cell size 30 gives cell 3, so x is 9. The remainder 5 is
                // not 0, so x becomes 10, one unit inside the cell.
                x = (app.worp_x[i] / app.map_cel_size) * 3;
                y = (app.worp_y[i] / app.map_cel_size) * 3;
                if ((app.worp_x[i] % app.map_cel_size) != 0)
                {
                    x++;
                }
                if ((app.worp_y[i] % app.map_cel_size) != 0)
                {
                    y++;
                }
                x1 = (app.worp_atr_size_x[i] / app.map_cel_size) * 3;
                y1 = (app.worp_atr_size_y[i] / app.map_cel_size) * 3;
				// Overlap test; a rectangle entirely outside the window is not drawn.
				if (x + x1 >= sx && x < sx + size_x && y + y1 >= sy && y < sy + size_y){
					// Clips only one side per axis, the left edge when the rectangle starts before
					// the window and otherwise the right edge.
					if (x < sx){
						wp_areaa = sx - x;
						x += wp_areaa;
						x1 -= wp_areaa;
					}else if ((x + x1) > (sx + size_x)){
						wp_areaa = (x + x1) - (sx + size_x);
						x1 -= wp_areaa;
					}

					if (y < sy){
						wp_areaa = sy - y;
						y += wp_areaa;
						y1 -= wp_areaa;
					}else if( ( y + y1 ) > ( sy + size_y ) ){
						wp_areaa = ( y + y1 ) - ( sy + size_y );
						y1 -= wp_areaa;
					} 

					x = ( x - sx ) + ofx;
					y = ( y - sy ) + ofy;

					// The fill colour is the value 0xff << 8, set before each rectangle.
					wp_areaa = ( 0xff << 8 );
					__setColor( app, wp_areaa ); 
                    _fillRect( x, y, x1, y1 );
				}
			}
        }

        for(i = 0 ;i < app.eveChrCnt;i++ ){
		    if( app.gchr_flg[i] != 0 && app.gchr_char_type[i] == KEY_DIR_SC_UP ){
                // Event characters use whole cells, with no one-unit step for positions between
                // cell boundaries.
                x = (app.gchr_x[i] / app.map_cel_size) * 3;
                y = (app.gchr_y[i] / app.map_cel_size) * 3;
                x1 = (app.gchr_atr_size_x[i] / app.map_cel_size) * 3;
                y1 = (app.gchr_atr_size_y[i] / app.map_cel_size) * 3;
				if (x + x1 >= sx && x < sx + size_x && y + y1 >= sy && y < sy + size_y){
					if (x < sx){
						wp_areaa = sx - x;
						x += wp_areaa;
						x1 -= wp_areaa;
					}else if ((x + x1) > (sx + size_x)){
						wp_areaa = (x + x1) - (sx + size_x);
						x1 -= wp_areaa;
					}

					if (y < sy){
						wp_areaa = sy - y;
						y += wp_areaa;
						y1 -= wp_areaa;
					}else if( ( y + y1 ) > ( sy + size_y ) ){
						wp_areaa = ( y + y1 ) - ( sy + size_y );
						y1 -= wp_areaa;
					} 

					x = ( x - sx ) + ofx;
					y = ( y - sy ) + ofy;

					wp_areaa = ( 0xff << 8 );
					__setColor( app, wp_areaa ); 
                    _fillRect( x, y, x1, y1 );
				}
			}
		}
    }
}
