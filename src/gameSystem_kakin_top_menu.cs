public partial class gameSystem 
{
// Shop top menu: the buttons of each layout, and one button per group (exchange, draws,
// purchase, restore, store page) in the form of layoutItemButtonKakinPointShop.
private int[][] layoutItemKakinTopMenuIdxTbl = new int[][] { new int[] { 0, 1, 2, 3, 4 } };
/// <summary>
/// Each row is one button drawn as a unit by drawLayoutItem. The rows differ only in the second
/// argument of their first item (130, 220, 310, 400, 490, a step of 90) and in the last argument of
/// their second item (14 to 18), so a new button should continue both sequences.
/// </summary>
private gameSystem.LayoutItem[][] layoutItemKakinTopMenu = new gameSystem.LayoutItem[][] {
  new gameSystem.LayoutItem[] { new gameSystem.LayoutItem(480, 130, 100, 100, 100, 100), new gameSystem.LayoutItem(448, 0, 0, 100, 100, 100, 100, 14), new gameSystem.LayoutItem("交換", -99999, -99999, 24, 0xffffff, 0, 9) },
  new gameSystem.LayoutItem[] { new gameSystem.LayoutItem(480, 220, 100, 100, 100, 100), new gameSystem.LayoutItem(448, 0, 0, 100, 100, 100, 100, 15), new gameSystem.LayoutItem("練成", -99999, -99999, 24, 0xffffff, 0, 9) },
  new gameSystem.LayoutItem[] { new gameSystem.LayoutItem(480, 310, 100, 100, 100, 100), new gameSystem.LayoutItem(448, 0, 0, 100, 100, 100, 100, 16), new gameSystem.LayoutItem("神聖石の購入", -99999, -99999, 24, 0xffffff, 0, 9) },
  new gameSystem.LayoutItem[] { new gameSystem.LayoutItem(480, 400, 100, 100, 100, 100), new gameSystem.LayoutItem(448, 0, 0, 100, 100, 100, 100, 17), new gameSystem.LayoutItem("情報取得", -99999, -99999, 24, 0xffffff, 0, 9) },
  new gameSystem.LayoutItem[] { new gameSystem.LayoutItem(480, 490, 100, 100, 100, 100), new gameSystem.LayoutItem(448, 0, 0, 100, 100, 100, 100, 18), new gameSystem.LayoutItem("Google Play", -99999, -99999, 24, 0xffffff, 0, 9) }
};
/// <summary>
/// English rows must match the Japanese rows position for position. Index n in both arrays has to
/// be the same button, because the drawing code picks the array by language and uses one shared
/// index.
/// </summary>
private gameSystem.LayoutItem[][] e_layoutItemKakinTopMenu = new gameSystem.LayoutItem[][] {
  new gameSystem.LayoutItem[] { new gameSystem.LayoutItem(480, 130, 100, 100, 100, 100), new gameSystem.LayoutItem(448, 0, 0, 100, 100, 100, 100, 14), new gameSystem.LayoutItem("Exchange", -99999, -99999, 24, 0xffffff, 0, 9) },
  new gameSystem.LayoutItem[] { new gameSystem.LayoutItem(480, 220, 100, 100, 100, 100), new gameSystem.LayoutItem(448, 0, 0, 100, 100, 100, 100, 15), new gameSystem.LayoutItem("Safe Crackers", -99999, -99999, 24, 0xffffff, 0, 9) },
  new gameSystem.LayoutItem[] { new gameSystem.LayoutItem(480, 310, 100, 100, 100, 100), new gameSystem.LayoutItem(448, 0, 0, 100, 100, 100, 100, 16), new gameSystem.LayoutItem("Purchase", -99999, -99999, 24, 0xffffff, 0, 9) },
  new gameSystem.LayoutItem[] { new gameSystem.LayoutItem(480, 400, 100, 100, 100, 100), new gameSystem.LayoutItem(448, 0, 0, 100, 100, 100, 100, 17), new gameSystem.LayoutItem("Restore", -99999, -99999, 24, 0xffffff, 0, 9) },
  new gameSystem.LayoutItem[] { new gameSystem.LayoutItem(480, 490, 100, 100, 100, 100), new gameSystem.LayoutItem(448, 0, 0, 100, 100, 100, 100, 18), new gameSystem.LayoutItem("Google Play", -99999, -99999, 24, 0xffffff, 0, 9) }
};
/// <summary>
/// idx selects a row of layoutItemKakinTopMenuIdxTbl. Only row 0 exists, so any other idx throws
/// IndexOutOfRangeException. The method only reads state and redraws every entry of the row on each
/// call.
/// </summary>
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
  // kakin_dat_get is read once per call. With kakinLimit 15000, a value of 15000 or more greys the
  // third entry.
  bool overLimit = (kakin_dat_get(app) >= kakinLimit);
  // While dialogFlg is nonzero, every button is passed as disabled, whatever the selection.
  enabled = (app.dialogFlg == 0);
  scaleX = scaleY = 100;
  if (japan) {
    // Both regions share one index table, so each entry must be valid in both layout arrays.
    itemCount = (layoutItemKakinTopMenuIdxTbl[idx]).Length;
  } else {
    itemCount = (layoutItemKakinTopMenuIdxTbl[idx]).Length;
  }
  // itemIdx is the position within the row, so the highlight and greying tests compare positions,
  // not layout indices. With the row {0, 1, 2, 3, 4} the two coincide.
  for (itemIdx = 0; (itemIdx < itemCount); itemIdx += 1) {
    color = 16777215;
    alpha = 100;
    // The entry whose position equals selGrp turns yellow (16776960) and takes its alpha from
    // icade_col_par_get instead of the fixed 100.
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
      // The table maps position to layout row. For example, position 2 reads row 2, the purchase
      // button, which is the entry the spending check dims.
      layoutIdx = layoutItemKakinTopMenuIdxTbl[idx][itemIdx];
      drawLayoutItem(app, layoutItemKakinTopMenu[layoutIdx], enabled, scaleX, scaleY, alpha, color, 0, 0);
    } else {
      layoutIdx = layoutItemKakinTopMenuIdxTbl[idx][itemIdx];
      drawLayoutItem(app, e_layoutItemKakinTopMenu[layoutIdx], enabled, scaleX, scaleY, alpha, color, 0, 0);
    }
  }
}
}
