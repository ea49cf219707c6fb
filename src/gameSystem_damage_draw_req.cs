/*
 * Adjusts a damage value for the target in slot idx and queues it as a draw request in the first
 * free row of req_dam_tbl, returning the adjusted value. The attacker slot comes from
 * Attack_Target or the head of the action queue. Negative values are capped through
 * damage_counter_stop, then character, status and equipment flags can zero them, force them to -1,
 * or hand them to dam_draw_req_sub for the attacker. Positive values get an equipment percentage
 * bonus and a cap. Zero skips both branches but is still queued.
 */
using UnityEngine;

public partial class gameSystem {     int dam_draw_req( GameLib app, int idx, int damage, int flg, int time, int wait)     {int work1;int tmp;
	int base_idx;
    // Other_flg bit 0x8 picks Attack_Target as the attacker; otherwise the first btl_act_que_tbl
    // entry is used.
    if(( app.other_flg &  0x8)!=0){	base_idx = app.Attack_Target;}
	else{	base_idx = app.btl_act_que_tbl[ 0 ];}
	if(damage<0){		if(flg != KEY_DIR_12  && flg != 8)
		{
			// The magnitude is capped with mode 0 and negated back; if the cap yields 0, none of
			// the adjustments below run.
			damage = damage_counter_stop(app, (damage*-1),0)*-1;			if(damage<0 && flg!=KEY_DIR_11 && flg != KEY_DIR_15 && flg != KEY_DIR_18)
			{
				if(( app.btl_chr_flg[ idx ] & 0x1)!=0){
				     {
				        // Only slots at or past btl_ply_max are affected, and later checks in this
				        // block can still override the -1.
				        if( idx >= app.btl_ply_max )
				            damage=-1;				    }				}
				if( app.btl_com_dat == 1 || app.btl_com_dat == 9)
				{
                   if((app.btl_chr_flg2[idx] & 0x10000)!=0 && flg !=KEY_DIR_10 && flg!=7)
                   {
                        // The value is passed to the attacker's main character with KEY_DIR_10 and
                        // then zeroed here; flg KEY_DIR_10 and 7 are excluded, so a call made with
                        // those flags is not passed on again.
                        dam_draw_req_sub(app,btl_main_chr_get(app,base_idx),damage,wait,KEY_DIR_10);						damage=0;
                   }
                   else if((app.btl_chr_flg[idx] & 0x20000000)!=0 && flg !=KEY_DIR_10 && flg!=7)
                   {
                        dam_draw_req_sub(app,btl_main_chr_get(app,base_idx),damage,wait,KEY_DIR_10);
    					app.btl_chr_flg[idx] &= ~(0x20000000 | 0x2000);
						damage=0;
                   }
                   else if(btl_flg_chk(app, idx, 0x800000, 3)!=0 || (idx >= app.btl_ply_max && (app.monster_dat_tbl[idx-app.btl_ply_max][KEY_DIR_7] & 0x2000)!=0))
                   {
                        damage=0;
                   }
                   else if((app.btl_chr_flg2[idx] & 0x80)!=0)
                   {
		               damage = -1;
                   }
				   else if(app.btl_com_dat == 9)
				   {
				   }				   else if(app.btl_com_dat == 1)
				   {
                       if((app.btl_chr_flg3[idx] & 0x8000)!=0 && flg !=KEY_DIR_10 && flg!=7)
                       {
	                        dam_draw_req_sub(app,btl_main_chr_get(app,base_idx),damage,wait,KEY_DIR_10);							damage=0;
                       }
                       else if( idx < app.btl_ply_max && soubi_kouka_chk_sub(app,idx,143,1)!=0 && flg !=KEY_DIR_10 && flg!=7)
                       {
							dam_draw_req_sub(app,btl_main_chr_get(app,base_idx),damage,wait,KEY_DIR_10);
							damage=0;
                       }
				   }				}
				else if( app.btl_com_dat == 2 )
				{
                   if((app.btl_chr_flg[idx] & 0x2000)!=0 && flg != KEY_DIR_10 && flg != 7)
                   {
                        dam_draw_req_sub(app,btl_main_chr_get(app,base_idx),damage,wait,KEY_DIR_10);						app.btl_chr_flg[idx] &= ~(0x20000000 | 0x2000);
						damage=0;
                   }
                   else				   if((app.btl_chr_flg2[idx] & 0x4000)!=0 && flg != KEY_DIR_10 && flg!=7)
                   {
                        dam_draw_req_sub(app,btl_main_chr_get(app,base_idx),damage,wait,KEY_DIR_10);
						damage=0;
                   }
                   else if(btl_flg_chk(app, idx, 0x400000,  3)!=0)
                   {
                        damage=0;
                   }
                   else if(soubi_kouka_chk_sub(app,idx,135,1)!=0 && btl_chr_hpw_get(app,idx) < (btl_chr_hpmax_get(app,idx)/5))
                   {
                        damage=0;
                   }
				   else if((app.btl_chr_flg2[idx] & 0x8000)!=0)
				   {
                        damage=-1;
				   }
				}				if( ( app.btl_chr_flg[ idx ] & ( 0x40000000 | 0x400000 ) )!=0)
				{					damage=0;
				}
				// Flags 25 and 27, and the KEY_DIR values listed below, leave the value as the
				// checks above set it.
				switch( flg )
				{
					case 25:
					case 27:
					break;
					default:
						if( flg != KEY_DIR_14 && flg != KEY_DIR_15 && flg != KEY_DIR_18 && flg != KEY_DIR_6 && flg != 1 && flg !=KEY_DIR_16 && flg != KEY_DIR_17)
						{													if(damage!=0)
							{
				                if( idx >= app.btl_ply_max )
								{									if( app.btl_emy_no[idx-app.btl_ply_max]==KEY_DIR_1 )
									{
										if( app.kuishibari_chk )
										{
											// The value becomes minus the combo count, e.g. 3
											// gives -3; a count of 0 falls back to -1.
											damage = app.skl_combo_num*-1;
											if( damage==0)
											{
												damage=-1;
											}
										}
									}
								}								if( ( app.btl_chr_stat[ idx ] & 8192 )!=0)
								{
									// Status bit 8192 without flag bit 0x8000000 sets the value to
									// minus the full maximum HP.
									if( ( app.btl_chr_flg[ idx ] & 0x8000000)==0)
									{
										damage = app.btl_chr_hp_max[idx]*-1;
									}
								}
							}
						}
					break;
				}
			}
			switch( flg )
			{
				case 25:
				case 27:
				break;
				default:
					if( flg != KEY_DIR_14 && flg != KEY_DIR_15 && flg != KEY_DIR_18 && flg != KEY_DIR_6 && flg != 1 && flg != KEY_DIR_16&& flg != KEY_DIR_17)
					{
						// Flag bit 0x100000 flips the sign and clears flg to 0, so the queued row
						// stores flag 0.
						if((app.btl_chr_flg2[idx] & 0x100000)!=0)
						{
							if(flg==2)
								app.nor_atk_heel_flg = true;
							damage=damage*-1;
							flg=0;
						}
						else if((app.btl_chr_flg2[idx] & 0x10000000)!=0)
						{
							// Half the magnitude is queued again for the same slot as a positive
							// value with flag 7 and a longer wait, e.g. -9 gives 4; -1 gives 0 and
							// queues nothing.
							work1=damage*-1/2;
							if(work1>0)
								dam_draw_req(app,idx,work1,7,time,wait+(int)(KEY_DIR_SC_UP));
						}
					}
				break;
			}
    }
	}
	else if(damage>0)
	{
		work1 = soubi_kouka_chk( app, base_idx, 128);
		if( work1 != 0 )
		{
			// Integer percentage bonus, e.g. 50 with a bonus of 20 gives 50 + 1000/100 = 60.
			damage += ( damage * work1 ) /100;
		}		damage = damage_counter_stop( app, damage, 1 );		switch( flg )
		{
            case 8:
            case 25:
            case 27:
            break;
            default:
			    if( flg != KEY_DIR_14 && flg != KEY_DIR_15 && flg != KEY_DIR_18 && flg != KEY_DIR_6 && flg != 1 && flg != KEY_DIR_16 && flg != KEY_DIR_17 )
			    {
				    if( ( app.btl_chr_flg2[ idx ] & 0x100000 ) != 0 )
				    {
				    	damage = damage * -1;
				    }
			    }
			break;
		}	}    work1=0;
	// Only the first 4000 rows are scanned; if none has -1 in column 0, nothing is queued but the
	// value is still returned.
	for(;work1<4000;work1++)
	{
		if(app.req_dam_tbl[work1][0]==-1)
		{
			app.req_dam_tbl[work1][0]=(short)idx;			app.req_dam_tbl_num[work1]=damage;
			app.req_dam_tbl[work1][2]=(short)flg;
			app.req_dam_tbl[work1][3]=(short)time;
			// Column 6 keeps a copy of the display time next to column 3.
			app.req_dam_tbl[work1][6]=app.req_dam_tbl[work1][3];
			app.req_dam_tbl[work1][4]=(short)(wait + app.btl_req_wait_time[idx]);
			app.req_dam_tbl[work1][5]=app.dam_draw_position;
			app.req_dam_tbl[work1][1]=(short)base_idx;
			app.req_dam_tbl[work1][7]=0;

            if( app.btl_auto_flg )
            {
                if( app.req_dam_tbl[work1][4] >= 0 )
                {
                	app.req_dam_tbl[work1][4] = 0;
                }
                else
                {
                	// In auto mode a non-negative wait becomes 0, and a negative wait becomes half
                	// its magnitude, e.g. -10 gives 5.
                	app.req_dam_tbl[work1][4] = (short)(app.req_dam_tbl[work1][4]*-1/2);
                }
            }
            else
            {
                if( app.req_dam_tbl[work1][4] < 0 )
                {
                	app.req_dam_tbl[work1][4] = (short)(app.req_dam_tbl[work1][4]*-1);
                }
                // damage_bunkai_set returns a count for this row; 4 or more lengthens the time by
                // count minus 2, e.g. 5 adds 3, and column 6 is set to match.
                tmp = damage_bunkai_set( app, work1, damage );
                if( tmp >= 4 )
                {
                    app.req_dam_tbl[work1][3] += (short)(tmp-2);
		            app.req_dam_tbl[work1][6]=app.req_dam_tbl[work1][3];
                }
            }
			// dam_req_idx_max tracks one past the highest row ever filled, so it only grows here.
			if(app.dam_req_idx_max < work1+1)
			{
			    app.dam_req_idx_max =(short)(work1+1);
			}
			break;
		}
	}
	return damage;     } }
