public partial class gameSystem 
{
private int[][] layoutItemKakinTopMenuIdxTbl;
private gameSystem.LayoutItem[][] layoutItemKakinTopMenu;
private gameSystem.LayoutItem[][] e_layoutItemKakinTopMenu;
private void drawLayoutKakinMenuTop(gameSystem.GameLib app, int idx) {
  int itemIdx;
  int itemCount;
  int layoutIdx;
  int kakinLimit = 15000;
  int color;
  int scaleX;
  int scaleY;
  int alpha;
  bool enabled;
  bool overLimit = (kakin_dat_get(app) >= kakinLimit);
  enabled = (app.dialogFlg == 0);
  scaleX = scaleY = 100;
  if (japan) {
    // Both regions share one index table, so each entry must be valid in both layout arrays.
    itemCount = (layoutItemKakinTopMenuIdxTbl[idx]).Length;
  } else {
    itemCount = (layoutItemKakinTopMenuIdxTbl[idx]).Length;
  }
  for (itemIdx = 0; (itemIdx < itemCount); itemIdx += 1) {
    color = 16777215;
    alpha = 100;
    if ((itemIdx == app.selGrp)) {
      color = 16776960;
      alpha = icade_col_par_get();
    }
    // Greyed once spending reaches kakinLimit; halving follows the highlight, so a selected entry
    // dims too, e.g. alpha 100 becomes 50.
    if ((itemIdx == 2)) {
      if (overLimit) {
        color = 9737364;
        alpha = (alpha / 2);
      }
    }
    if (japan) {
      layoutIdx = layoutItemKakinTopMenuIdxTbl[idx][itemIdx];
      drawLayoutItem(app, layoutItemKakinTopMenu[layoutIdx], enabled, scaleX, scaleY, alpha, color, 0, 0);
    } else {
      layoutIdx = layoutItemKakinTopMenuIdxTbl[idx][itemIdx];
      drawLayoutItem(app, e_layoutItemKakinTopMenu[layoutIdx], enabled, scaleX, scaleY, alpha, color, 0, 0);
    }
  }
}
}
