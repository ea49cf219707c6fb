using UnityEngine;
using UnityEngine.UI;

public partial class gameSystem {

	/// <summary>
	/// Percent multipliers, picked through chr_up_rank. Entry 0 is 100, which leaves the table
	/// value unchanged. Every value in chr_up_rank must stay below 60, this table's length.
	/// </summary>
	private int[] lvup_par_tbl =
		{
			100, 104, 108, 113, 117, 121, 125, 129, 133, 137,
			141, 145, 149, 153, 157, 162, 166, 170, 174, 178,
			182, 186, 190, 194, 198, 202, 206, 210, 214, 218,
			223, 227, 231, 235, 239, 243, 247, 251, 255, 259,
			263, 267, 271, 275, 279, 284, 288, 292, 296, 300,
			304, 308, 312, 316, 320, 324, 328, 332, 336, 340
		};

	/// <summary>
	/// One row per character and one column per stat 0–5. Each value is an index into lvup_par_tbl.
	/// </summary>
	private int[][] chr_up_rank =
		{
			new int[]{ 0, 0, 0, 0, 0, 0 }, new int[]{ 1, 2, 1, 2, 2, 2 }, new int[]{ 3, 3, 4, 3, 1, 5 },
			new int[]{ 7, 1, 3, 1, 4, 4 }, new int[]{ 8, 4, 2, 4, 3, 3 }, new int[]{ 6, 5, 5, 5, 5, 1 },
			new int[]{ 2, 6, 6, 6, 7, 0 }, new int[]{ 4, 7, 8, 7, 6, 7 }, new int[]{ 5, 8, 7, 0, 0, 0 },
			new int[]{ 9, 9, 9, 1, 0, 1 }, new int[]{ 11, 0, 0, 2, 0, 0 }, new int[]{ 10, 0, 0, 5, 0, 0 },
			new int[]{ 12, 0, 0, 4, 0, 0 }, new int[]{ 13, 0, 0, 0, 0, 0 }, new int[]{ 14, 0, 0, 7, 0, 0 },
			new int[]{ 15, 0, 0, 8, 0, 0 }, new int[]{ 16, 0, 0, 9, 0, 0 }, new int[]{ 17, 0, 0, 0, 0, 0 },
			new int[]{ 18, 0, 0, 1, 0, 0 }, new int[]{ 19, 0, 0, 2, 0, 0 }, new int[]{ 20, 0, 0, 3, 0, 0 },
			new int[]{ 21, 0, 0, 4, 0, 0 }, new int[]{ 22, 0, 0, 7, 0, 0 }, new int[]{ 35, 0, 0, 8, 0, 0 },
			new int[]{ 23, 0, 0, 9, 0, 0 }, new int[]{ 24, 0, 0, 1, 0, 0 }, new int[]{ 25, 0, 0, 2, 0, 0 },
			new int[]{ 26, 0, 0, 3, 0, 0 }, new int[]{ 27, 0, 0, 0, 0, 0 }, new int[]{ 28, 0, 0, 7, 0, 0 },
			new int[]{ 29, 0, 0, 8, 0, 0 }, new int[]{ 30, 0, 0, 9, 0, 0 }, new int[]{ 31, 0, 0, 1, 0, 0 },
			new int[]{ 32, 0, 0, 2, 0, 0 }, new int[]{ 33, 0, 0, 3, 0, 0 }, new int[]{ 34, 0, 0, 7, 0, 0 },
			new int[]{ 36, 0, 0, 8, 0, 0 }, new int[]{ 37, 0, 0, 9, 0, 0 }, new int[]{ 38, 0, 0, 0, 0, 0 },
			new int[]{ 39, 0, 0, 1, 0, 0 }, new int[]{ 40, 0, 0, 2, 0, 0 }, new int[]{ 41, 0, 0, 3, 0, 0 },
			new int[]{ 42, 0, 0, 7, 0, 0 }, new int[]{ 43, 0, 0, 8, 0, 0 }, new int[]{ 44, 0, 0, 9, 0, 0 },
			new int[]{ 45, 0, 0, 0, 0, 0 }, new int[]{ 46, 0, 0, 1, 0, 0 }, new int[]{ 47, 0, 0, 2, 0, 0 },
			new int[]{ 48, 0, 0, 3, 0, 0 }, new int[]{ 49, 0, 0, 7, 0, 0 }, new int[]{ 50, 0, 0, 8, 0, 0 },
			new int[]{ 51, 0, 0, 9, 0, 0 }, new int[]{ 52, 0, 0, 0, 0, 0 }, new int[]{ 53, 0, 0, 1, 0, 0 },
			new int[]{ 54, 0, 0, 2, 0, 0 }, new int[]{ 55, 0, 0, 3, 0, 0 }, new int[]{ 56, 0, 0, 7, 0, 0 },
			new int[]{ 57, 0, 0, 8, 0, 0 }, new int[]{ 58, 0, 0, 9, 0, 0 }, new int[]{ 59, 0, 0, 0, 0, 0 }
		};

	/// <summary>
	/// Flat amount added per character and stat, after the lvup_par_tbl scaling in
	/// lv_base_data_get.
	/// </summary>
	private int[][] chr_stat_hosei =
		{
			new int[]{ 0, 0, 0, 0, 0, 0 }, new int[]{ 0, 0, 0, 20, 0, 10 }, new int[]{ 0, 0, 0, 10, 10, 20 },
			new int[]{ 0, 0, 0, 30, 10, 20 }, new int[]{ 0, 0, 0, 20, 20, 30 }, new int[]{ 0, 0, 0, 40, 20, 30 },
			new int[]{ 10, 0, 0, 30, 20, 40 }, new int[]{ 0, 0, 0, 20, 40, 30 }, new int[]{ 0, 0, 0, 0, 0, 0 },
			new int[]{ 0, 0, 0, 40, 0, 30 }, new int[]{ 0, 0, 0, 50, 0, 0 }, new int[]{ 0, 0, 0, 0, 40, 40 },
			new int[]{ 0, 0, 0, 10, 30, 20 }, new int[]{ 0, 0, 0, 0, 20, 30 }, new int[]{ 10, 0, 0, 0, 30, 40 },
			new int[]{ 0, 0, 0, 10, 20, 30 }, new int[]{ 0, 0, 0, 0, 30, 20 }, new int[]{ 0, 0, 0, 30, 30, 0 },
			new int[]{ 0, 0, 0, 40, 40, 30 }, new int[]{ 0, 0, 0, 20, 0, 50 }, new int[]{ 0, 0, 0, 30, 0, 40 },
			new int[]{ 0, 0, 0, 40, 10, 0 }, new int[]{ 0, 0, 0, 10, 40, 0 }, new int[]{ 0, 0, 0, 20, 20, 30 },
			new int[]{ 0, 0, 0, 30, 0, 40 }, new int[]{ 0, 0, 0, 10, 0, 50 }, new int[]{ 0, 0, 0, 20, 10, 30 },
			new int[]{ 0, 0, 0, 30, 20, 0 }, new int[]{ 0, 0, 0, 50, 20, 0 }, new int[]{ 0, 0, 0, 60, 20, 0 },
			new int[]{ 0, 0, 0, 40, 40, 0 }, new int[]{ 0, 0, 0, 20, 40, 50 }, new int[]{ 0, 0, 0, 30, 40, 10 },
			new int[]{ 0, 0, 0, 40, 50, 20 }, new int[]{ 0, 0, 0, 10, 50, 30 }, new int[]{ 0, 0, 0, 10, 7, 40 },
			new int[]{ 10, 0, 0, 20, 20, 0 }, new int[]{ 0, 0, 0, 20, 0, 20 }, new int[]{ 0, 0, 0, 30, 30, 0 },
			new int[]{ 0, 0, 0, 0, 30, 30 }, new int[]{ 0, 0, 0, 10, 10, 30 }, new int[]{ 0, 0, 0, 0, 30, 10 },
			new int[]{ 0, 0, 0, 10, 30, 0 }, new int[]{ 0, 0, 0, 30, 0, 30 }, new int[]{ 0, 0, 0, 20, 40, 0 },
			new int[]{ 0, 0, 0, 10, 0, 30 }, new int[]{ 0, 0, 0, 0, 20, 40 }, new int[]{ 0, 0, 0, 40, 0, 0 },
			new int[]{ 0, 0, 0, 40, 0, 0 }, new int[]{ 0, 0, 0, 10, 0, 10 }, new int[]{ 0, 0, 0, 20, 20, 0 },
			new int[]{ 0, 0, 0, 10, 30, 10 }, new int[]{ 0, 0, 0, 10, 20, 0 }, new int[]{ 0, 0, 0, 20, 10, 0 },
			new int[]{ 0, 0, 0, 10, 10, 0 }, new int[]{ 0, 0, 0, 10, 10, 20 }, new int[]{ 0, 0, 0, 20, 30, 20 },
			new int[]{ 0, 0, 0, 40, 20, 0 }, new int[]{ 0, 0, 0, 30, 30, 0 }, new int[]{ 0, 0, 0, 20, 30, 20 },
			new int[]{ 0, 0, 0, 10, 30, 20 }, new int[]{ 0, 0, 0, 10, 20, 30 }, new int[]{ 0, 0, 0, 20, 20, 30 },
			new int[]{ 0, 0, 0, 0, 40, 30 }, new int[]{ 0, 0, 0, 30, 40, 0 }, new int[]{ 0, 0, 0, 40, 20, 30 },
			new int[]{ 0, 0, 0, 30, 40, 0 }, new int[]{ 0, 0, 0, 40, 0, 30 }, new int[]{ 0, 0, 0, 20, 30, 10 },
			new int[]{ 0, 0, 0, 30, 0, 30 }, new int[]{ 0, 0, 0, 30, 30, 0 }, new int[]{ 0, 0, 0, 10, 20, 30 },
			new int[]{ 0, 0, 0, 20, 10, 30 }, new int[]{ 0, 0, 0, 40, 20, 0 }, new int[]{ 0, 0, 0, 30, 40, 0 },
			new int[]{ 0, 0, 0, 60, 0, 0 }, new int[]{ 0, 0, 0, 20, 50, 0 }, new int[]{ 0, 0, 0, 10, 10, 50 },
			new int[]{ 0, 0, 0, 0, 50, 10 }, new int[]{ 0, 0, 0, 10, 50, 0 }, new int[]{ 0, 0, 0, 20, 0, 50 }
		};

	/// <summary>
	/// One row per level counted from 0, with columns for stats 0–5. lv_base_data_get only reads
	/// rows 0 to 98.
	/// </summary>
	private short[][] stat_tbl =
		{
			new short[]{ 20, 19, 17, 18, 14, 12 }, new short[]{ 22, 19, 19, 19, 15, 12 }, new short[]{ 24, 19, 21, 21, 15, 12 },
			new short[]{ 25, 20, 22, 22, 16, 13 }, new short[]{ 27, 20, 24, 24, 17, 13 }, new short[]{ 28, 21, 25, 26, 17, 14 },
			new short[]{ 29, 21, 27, 28, 18, 14 }, new short[]{ 31, 21, 29, 29, 19, 15 }, new short[]{ 32, 21, 31, 31, 20, 15 },
			new short[]{ 34, 22, 32, 33, 20, 15 }, new short[]{ 35, 22, 33, 35, 21, 16 }, new short[]{ 37, 22, 35, 36, 22, 16 },
			new short[]{ 38, 23, 36, 38, 22, 17 }, new short[]{ 40, 23, 37, 39, 23, 17 }, new short[]{ 41, 24, 39, 41, 24, 18 },
			new short[]{ 42, 24, 40, 43, 24, 18 }, new short[]{ 44, 24, 41, 44, 25, 19 }, new short[]{ 45, 25, 43, 46, 25, 19 },
			new short[]{ 47, 25, 44, 47, 26, 20 }, new short[]{ 48, 25, 45, 49, 27, 20 }, new short[]{ 50, 26, 47, 50, 27, 20 },
			new short[]{ 51, 26, 48, 52, 28, 21 }, new short[]{ 53, 26, 49, 53, 28, 21 }, new short[]{ 54, 26, 51, 55, 29, 21 },
			new short[]{ 56, 27, 52, 56, 30, 22 }, new short[]{ 57, 27, 53, 58, 30, 22 }, new short[]{ 59, 27, 54, 59, 31, 23 },
			new short[]{ 60, 28, 56, 61, 32, 23 }, new short[]{ 62, 28, 57, 62, 32, 24 }, new short[]{ 63, 28, 58, 64, 32, 24 },
			new short[]{ 64, 29, 59, 65, 33, 25 }, new short[]{ 66, 29, 60, 67, 34, 25 }, new short[]{ 67, 29, 61, 68, 34, 25 },
			new short[]{ 69, 30, 63, 70, 35, 26 }, new short[]{ 70, 30, 64, 71, 36, 26 }, new short[]{ 72, 30, 65, 73, 36, 27 },
			new short[]{ 74, 31, 66, 74, 37, 27 }, new short[]{ 75, 31, 67, 76, 38, 27 }, new short[]{ 77, 31, 68, 77, 38, 28 },
			new short[]{ 78, 32, 70, 79, 39, 28 }, new short[]{ 80, 32, 71, 80, 40, 29 }, new short[]{ 82, 32, 72, 82, 41, 29 },
			new short[]{ 83, 33, 73, 83, 41, 29 }, new short[]{ 85, 33, 74, 85, 42, 30 }, new short[]{ 87, 33, 75, 86, 43, 30 },
			new short[]{ 88, 34, 77, 88, 44, 31 }, new short[]{ 90, 34, 78, 89, 44, 31 }, new short[]{ 91, 34, 79, 91, 45, 32 },
			new short[]{ 93, 35, 80, 92, 46, 32 }, new short[]{ 94, 35, 81, 94, 47, 32 }, new short[]{ 96, 35, 82, 95, 47, 33 },
			new short[]{ 98, 36, 84, 97, 48, 33 }, new short[]{ 99, 36, 85, 98, 49, 34 }, new short[]{ 101, 36, 86, 100, 50, 34 },
			new short[]{ 102, 37, 87, 101, 50, 35 }, new short[]{ 103, 37, 88, 103, 51, 35 }, new short[]{ 105, 38, 89, 104, 52, 35 },
			new short[]{ 106, 38, 91, 106, 53, 36 }, new short[]{ 108, 38, 92, 107, 53, 36 }, new short[]{ 109, 39, 93, 109, 54, 37 },
			new short[]{ 111, 39, 94, 110, 55, 37 }, new short[]{ 112, 39, 95, 112, 56, 37 }, new short[]{ 114, 40, 97, 113, 56, 38 },
			new short[]{ 115, 40, 98, 115, 57, 38 }, new short[]{ 117, 40, 99, 116, 58, 39 }, new short[]{ 119, 41, 100, 118, 59, 39 },
			new short[]{ 120, 41, 101, 119, 60, 40 }, new short[]{ 122, 41, 103, 120, 60, 40 }, new short[]{ 123, 42, 104, 122, 61, 40 },
			new short[]{ 124, 42, 105, 124, 62, 41 }, new short[]{ 126, 43, 106, 125, 63, 41 }, new short[]{ 127, 43, 108, 127, 63, 42 },
			new short[]{ 129, 43, 109, 128, 64, 42 }, new short[]{ 130, 44, 110, 130, 65, 42 }, new short[]{ 132, 44, 111, 131, 66, 43 },
			new short[]{ 133, 45, 113, 133, 66, 43 }, new short[]{ 135, 45, 114, 134, 67, 44 }, new short[]{ 136, 45, 115, 136, 68, 44 },
			new short[]{ 138, 46, 116, 137, 69, 45 }, new short[]{ 139, 46, 118, 139, 70, 45 }, new short[]{ 141, 47, 119, 140, 70, 45 },
			new short[]{ 142, 47, 120, 141, 71, 46 }, new short[]{ 144, 48, 121, 143, 72, 46 }, new short[]{ 145, 48, 123, 144, 73, 47 },
			new short[]{ 147, 48, 124, 145, 73, 47 }, new short[]{ 148, 49, 125, 147, 74, 48 }, new short[]{ 150, 50, 126, 148, 75, 48 },
			new short[]{ 151, 50, 127, 150, 76, 49 }, new short[]{ 153, 50, 129, 151, 76, 49 }, new short[]{ 154, 51, 130, 153, 77, 50 },
			new short[]{ 156, 52, 131, 154, 78, 50 }, new short[]{ 157, 52, 133, 156, 79, 51 }, new short[]{ 159, 53, 134, 157, 79, 51 },
			new short[]{ 161, 53, 135, 159, 80, 52 }, new short[]{ 162, 54, 136, 160, 81, 52 }, new short[]{ 164, 54, 138, 162, 82, 53 },
			new short[]{ 165, 55, 139, 163, 83, 53 }, new short[]{ 167, 55, 140, 165, 83, 54 }, new short[]{ 168, 56, 142, 166, 84, 54 },
			new short[]{ 170, 56, 143, 168, 85, 55 }, new short[]{ 171, 57, 144, 170, 86, 55 }, new short[]{ 173, 57, 146, 171, 87, 56 },
			new short[]{ 175, 58, 147, 173, 88, 57 }, new short[]{ 176, 58, 148, 174, 89, 57 }, new short[]{ 178, 59, 150, 176, 89, 58 },
			new short[]{ 179, 59, 151, 177, 90, 58 }, new short[]{ 181, 60, 152, 179, 91, 59 }, new short[]{ 183, 60, 154, 181, 92, 59 },
			new short[]{ 184, 61, 155, 182, 93, 60 }, new short[]{ 186, 61, 156, 184, 94, 61 }, new short[]{ 187, 62, 158, 186, 95, 61 },
			new short[]{ 189, 63, 159, 187, 96, 62 }, new short[]{ 191, 63, 161, 189, 97, 62 }, new short[]{ 192, 64, 162, 190, 98, 63 },
			new short[]{ 194, 64, 163, 192, 99, 63 }, new short[]{ 195, 65, 165, 194, 100, 64 }, new short[]{ 197, 66, 166, 195, 101, 65 },
			new short[]{ 198, 66, 167, 197, 102, 65 }, new short[]{ 200, 67, 169, 199, 103, 66 }, new short[]{ 202, 67, 170, 200, 103, 66 },
			new short[]{ 204, 68, 172, 202, 104, 67 }, new short[]{ 205, 68, 173, 204, 105, 68 }, new short[]{ 207, 69, 175, 205, 106, 68 },
			new short[]{ 208, 70, 176, 207, 107, 69 }, new short[]{ 210, 70, 177, 209, 108, 70 }, new short[]{ 212, 71, 179, 211, 109, 70 },
			new short[]{ 213, 72, 180, 212, 110, 71 }, new short[]{ 215, 72, 182, 214, 112, 72 }, new short[]{ 217, 73, 183, 216, 113, 72 },
			new short[]{ 218, 74, 185, 218, 114, 73 }, new short[]{ 220, 74, 186, 219, 115, 74 }, new short[]{ 222, 75, 188, 221, 116, 75 },
			new short[]{ 224, 76, 189, 223, 117, 75 }, new short[]{ 225, 76, 190, 225, 118, 76 }, new short[]{ 227, 77, 192, 227, 120, 77 },
			new short[]{ 229, 78, 194, 229, 121, 77 }, new short[]{ 230, 78, 195, 230, 122, 78 }, new short[]{ 232, 79, 197, 232, 123, 79 },
			new short[]{ 234, 80, 198, 234, 125, 80 }, new short[]{ 235, 81, 200, 235, 126, 80 }, new short[]{ 237, 81, 202, 237, 127, 81 },
			new short[]{ 239, 82, 203, 239, 129, 82 }, new short[]{ 240, 83, 205, 241, 130, 82 }, new short[]{ 242, 83, 207, 243, 131, 83 },
			new short[]{ 244, 84, 208, 245, 133, 84 }, new short[]{ 245, 85, 210, 246, 134, 85 }, new short[]{ 247, 86, 212, 248, 136, 86 },
			new short[]{ 249, 87, 213, 250, 137, 86 }, new short[]{ 251, 87, 215, 252, 138, 87 }, new short[]{ 253, 88, 217, 254, 140, 88 },
			new short[]{ 254, 89, 218, 255, 141, 89 }, new short[]{ 256, 90, 220, 257, 143, 90 }, new short[]{ 258, 90, 222, 259, 145, 90 },
			new short[]{ 260, 91, 224, 261, 146, 91 }, new short[]{ 262, 92, 225, 263, 148, 92 }, new short[]{ 264, 93, 227, 265, 149, 93 },
			new short[]{ 265, 94, 229, 267, 151, 94 }, new short[]{ 267, 95, 230, 269, 153, 94 }, new short[]{ 269, 95, 232, 271, 154, 95 },
			new short[]{ 271, 96, 234, 273, 156, 96 }, new short[]{ 273, 97, 236, 275, 158, 97 }, new short[]{ 275, 98, 237, 277, 159, 98 },
			new short[]{ 276, 99, 239, 279, 161, 99 }, new short[]{ 278, 100, 241, 281, 163, 100 }, new short[]{ 280, 100, 243, 283, 165, 100 },
			new short[]{ 282, 101, 244, 285, 166, 101 }, new short[]{ 284, 102, 246, 287, 168, 102 }, new short[]{ 286, 103, 248, 289, 170, 103 },
			new short[]{ 287, 104, 250, 291, 172, 104 }, new short[]{ 289, 105, 252, 293, 174, 105 }, new short[]{ 291, 106, 254, 295, 176, 107 },
			new short[]{ 293, 107, 255, 296, 177, 107 }, new short[]{ 295, 108, 257, 298, 179, 108 }, new short[]{ 297, 109, 259, 300, 181, 109 },
			new short[]{ 299, 110, 261, 302, 183, 110 }, new short[]{ 301, 110, 263, 304, 185, 110 }, new short[]{ 303, 111, 265, 306, 187, 111 },
			new short[]{ 305, 112, 267, 308, 189, 112 }, new short[]{ 307, 114, 269, 311, 191, 114 }, new short[]{ 309, 115, 271, 313, 193, 115 },
			new short[]{ 311, 116, 272, 315, 195, 116 }, new short[]{ 313, 117, 274, 317, 197, 117 }, new short[]{ 315, 118, 276, 319, 199, 118 },
			new short[]{ 316, 119, 278, 321, 201, 119 }, new short[]{ 318, 120, 280, 323, 203, 120 }, new short[]{ 320, 121, 282, 325, 205, 121 },
			new short[]{ 322, 122, 284, 327, 207, 122 }, new short[]{ 324, 124, 286, 329, 209, 124 }, new short[]{ 326, 125, 288, 331, 212, 125 },
			new short[]{ 328, 126, 290, 334, 214, 126 }, new short[]{ 330, 127, 292, 336, 216, 127 }, new short[]{ 332, 128, 294, 338, 218, 129 },
			new short[]{ 334, 129, 296, 340, 220, 130 }, new short[]{ 336, 130, 298, 342, 222, 131 }, new short[]{ 338, 131, 300, 344, 224, 131 },
			new short[]{ 340, 133, 302, 347, 226, 134 }, new short[]{ 342, 134, 304, 349, 228, 135 }, new short[]{ 344, 135, 306, 351, 230, 136 },
			new short[]{ 346, 137, 308, 353, 233, 137 }, new short[]{ 348, 138, 310, 356, 235, 138 }, new short[]{ 350, 139, 312, 358, 237, 140 },
			new short[]{ 352, 140, 314, 360, 239, 141 }, new short[]{ 354, 142, 316, 362, 241, 142 }, new short[]{ 356, 143, 318, 365, 244, 143 },
			new short[]{ 358, 144, 320, 367, 246, 145 }, new short[]{ 360, 145, 322, 369, 248, 146 }, new short[]{ 362, 147, 324, 371, 250, 147 },
			new short[]{ 364, 148, 326, 374, 253, 149 }, new short[]{ 366, 149, 328, 376, 255, 150 }, new short[]{ 368, 150, 330, 378, 257, 151 },
			new short[]{ 370, 152, 332, 381, 259, 152 }, new short[]{ 372, 153, 334, 383, 262, 154 }, new short[]{ 374, 154, 336, 386, 264, 155 },
			new short[]{ 376, 155, 338, 388, 266, 156 }, new short[]{ 379, 157, 340, 390, 269, 158 }, new short[]{ 381, 158, 342, 393, 271, 160 },
			new short[]{ 383, 159, 344, 395, 273, 161 }, new short[]{ 385, 161, 346, 397, 275, 162 }, new short[]{ 387, 162, 349, 400, 278, 164 },
			new short[]{ 389, 163, 351, 402, 280, 165 }, new short[]{ 391, 164, 353, 405, 283, 166 }, new short[]{ 393, 166, 355, 407, 285, 167 },
			new short[]{ 395, 167, 357, 410, 287, 169 }, new short[]{ 397, 168, 360, 412, 290, 170 }, new short[]{ 400, 170, 362, 415, 292, 171 },
			new short[]{ 402, 171, 364, 417, 294, 172 }, new short[]{ 404, 172, 366, 419, 297, 174 }, new short[]{ 406, 174, 368, 422, 299, 175 },
			new short[]{ 408, 175, 371, 424, 302, 176 }, new short[]{ 410, 176, 373, 427, 304, 178 }, new short[]{ 413, 178, 375, 430, 307, 179 },
			new short[]{ 415, 179, 377, 432, 309, 180 }, new short[]{ 417, 181, 379, 435, 311, 182 }, new short[]{ 419, 182, 382, 437, 314, 183 },
			new short[]{ 421, 183, 384, 440, 316, 185 }
		};

	/// <summary>
	/// Monster level per area index, read by monster_lv_chk and monster_lv_chk_sub. An area beyond
	/// this table gets no level check.
	/// </summary>
	private short[] map_monster_lv_tbl =
		{
			1, 1, 3, 7, 7, 7, 12, 12, 12, 14, 15, 15, 15, 15, 30, 30, 30, 30, 33, 32,
			32, 32, 34, 32, 32, 32, 32, 32, 32, 0, 0, 0, 0, 0, 1, 1, 1, 1, 99, 51, 51, 51,
			99, 51, 55, 58, 60, 68, 70, 51, 51, 51, 99, 51, 55, 58, 60, 68, 70, 51, 51, 51,
			99, 51, 55, 58, 60, 68, 70, 51, 51, 51, 99, 51, 55, 58, 60, 68, 70, 51, 51, 51,
			99, 51, 55, 58, 60, 68, 70, 51, 51, 51, 7, 69, 7, 69, 7, 69, 7, 69, 7, 69,
			7, 69, 7, 99, 51, 55, 58, 60, 68, 70, 7, 69, 7, 69, 7, 69, 7, 69, 7, 69,
			7, 69, 7, 12, 51, 51, 51, 7, 69, 7, 69, 7, 69, 7, 69, 7, 69, 7, 69
		};

	/// <summary>
	/// Amount added to a character's experience target on leaving each level below 98, indexed by
	/// the stored level.
	/// </summary>
	private int[] ply_next_lv =
		{
			0, 30, 40, 53, 72, 97, 131, 178, 242, 328, 445, 603, 817, 1107, 1500, 2034,
			2758, 3740, 5070, 6874, 8435, 12306, 16013, 20698, 26360, 33116, 41022, 50101, 60368, 71818,
			84459, 98261, 113187, 129211, 146312, 164414, 183470, 201230, 218760, 236234, 254272, 273062, 293374, 315223,
			338690, 363418, 389340, 416531, 445013, 474768, 505719, 537811, 571027, 605153, 640363, 676641, 713966, 752282,
			791643, 832115, 873608, 916128, 959777, 1004540, 1050412, 1097386, 1145452, 1194608, 1244856, 1296189, 1348602, 1402088, 1456646,
			1512290, 1569486, 1627840, 1687328, 1747936, 1809709, 1872602, 1936612, 2001793, 2068067, 2135598, 2204165, 2275733, 2350344, 2426982, 2505599,
			2586319, 2668971, 2753788, 2840686, 2929648, 3020701, 3113804, 3208819, 3306155, 3406107, 3508685, 3613804, 3721551, 3831778, 3944672, 4060086,
			4177979, 4298558, 4421701, 4547177, 4675252, 4805808, 4938637, 5074159, 5212466, 5353511, 5497651, 5644797, 5795372, 5948236, 6105557, 6265792,
			6429031, 6595338, 6767056, 6941957, 7120692, 7301328, 7486023, 7673201, 7866141, 8061817, 8260330, 8462555, 8668971, 8878600, 9093310, 9311757,
			9534071, 9759873, 9992174, 10227488, 10467764, 10711662, 10959125, 11210782, 11468134, 11724924, 11999315
		};

	/// <summary>
	/// Targets for levels 98 to 997, one entry per hundred levels counted from 99.
	/// </summary>
	private int[] ply_next_lv2 =
		{
			103812067, 116348160, 130315860, 145594815, 161840979, 179152899, 197666742, 217421556, 238515612, 261178620, 284937924, 310309755, 337353435, 365676930, 395879394, 427424238, 460205604,
			494416506, 529999068, 567667695, 607056435, 647010000, 688200756, 731200863, 776487339, 822831012, 871008450, 921115707, 973282452, 1027681242, 1083820161, 1142962410, 1204676574
		};

	private int[] soubi_idx_tbl =
	{
		514, 522, 530, 466, 594, 445, 458, 471
	};

	/// <summary>
	/// Percent scale for the area's monster level, picked by scr_flg[140], which must be 0 to 4.
	/// </summary>
	private int[] slv_late =
	{
		50,75,100,150,200
	};
	/// <summary>
	/// The row is the equipment id minus 100; the eight columns feed par[0..7] in all_stat_add.
	/// </summary>
	private short[][] equ_up_stat_tbl =
			{
				new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 },
				new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 },
				new short[]{ 3, 0, 0, 0, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 },
				new short[]{ 0, 3, 0, 0, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 },
				new short[]{ 0, 0, 3, 0, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 },
				new short[]{ 0, 0, 0, 3, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 },
				new short[]{ 0, 0, 0, 0, 3, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 },
				new short[]{ 0, 0, 0, 0, 0, 3, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 },
				new short[]{ 0, 0, 0, 0, 0, 0, 3, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 },
				new short[]{ 0, 0, 0, 0, 0, 0, 0, 3 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 },
				new short[]{ 6, 0, 0, 0, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 },
				new short[]{ 6, 3, 3, 0, 0, 0, 12, 0 }, new short[]{ 2, 3, 3, 0, 0, 0, 4, 0 },
				new short[]{ 3, 3, 3, 3, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 4, 0, 0, 0, 0 },
				new short[]{ 3, 3, 3, 3, 3, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 4, 0, 0 },
				new short[]{ 3, 3, 3, 3, 3, 3, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 4, 0 },
				new short[]{ 3, 3, 3, 3, 3, 3, 3, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 4 },
				new short[]{ 12, 3, 3, 3, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 },
				new short[]{ 0, 6, 6, 3, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 4, 0, 0, 0, 0 },
				new short[]{ 0, 6, 3, 3, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 4, 0, 0, 0 },
				new short[]{ 0, 9, 3, 3, 3, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 16, 0 },
				new short[]{ 15, 0, 0, 0, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 20, 0, 0, 0, 0 },
				new short[]{ 30, 15, 0, 0, 0, 0, 0, 0 }, new short[]{ 0, 0, 20, 20, 0, 0, 0, 0 },
				new short[]{ 30, 30, 15, 0, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 20, 0, 0, 0 },
				new short[]{ 30, 30, 30, 0, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 20, 0 },
				new short[]{ 30, 30, 30, 3, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 20, 0, 0 },
				new short[]{ 30, 30, 30, 30, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 1, 0, 0, 0, 0 },
				new short[]{ 30, 30, 30, 30, 3, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 20 },
				new short[]{ 30, 30, 30, 30, 30, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 1, 0, 0 },
				new short[]{ 30, 30, 30, 30, 30, 3, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 1 },
				new short[]{ 30, 30, 30, 30, 30, 30, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 },
				new short[]{ 30, 30, 30, 30, 30, 30, 3, 0 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 },
				new short[]{ 30, 30, 30, 30, 30, 30, 30, 0 }, new short[]{ 8, 0, 0, 0, 18, 0, 0, 0 },
				new short[]{ 10, 5, 0, 0, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 1, 0, 0, 0, 0 },
				new short[]{ 15, 10, 5, 0, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 1, 0, 0, 0 },
				new short[]{ 15, 15, 10, 5, 0, 0, 0, 0 }, new short[]{ 0, 0, 0, 0, 0, 1, 0, 0 },
				new short[]{ 30, 30, 30, 30, 30, 30, 30, 30 }, new short[]{ 0, 0, 0, 0, 0, 0, 0, 0 }
			};

	/// <summary>
	/// Flat amount added in all_stat_add to the index-7 value, picked by the equipment id in slot 1
	/// minus 200.
	/// </summary>
	private short[] amr_def_tbl =
		{ 2, 4, 6, 8, 10, 3, 7, 3, 3 };

	/// <summary>
	/// Copies one map tile from the tile sheet, which holds map_cel_line_x tiles per row. With 16
	/// tiles per row and 32-pixel cells, tile 35 is column 3, row 2, at source (96, 64). Indexes
	/// from SYS_KEY_BUTTON_ON up draw nothing.
	/// </summary>
	private void id_drawImageNum (GameLib app, int idx, int x, int y)
	{
		if (idx >= SYS_KEY_BUTTON_ON) {
			return;
		}
		int fx = (idx % app.map_cel_line_x) * app.map_cel_size;
		int fy = (idx / app.map_cel_line_x) * app.map_cel_size;
		drawAtPointMapBuff_Write_id (shared_data.map_write_texture, x, y, fx, fy, app.map_cel_size, app.map_cel_size, 1);
	}

	/// <summary>
	/// Level-based value of one stat for one character: the stat_tbl row for the level, scaled by
	/// the character's lvup_par_tbl percentage, plus the flat chr_stat_hosei amount. get_stat is
	/// 0–5, and idx must be below 60, the row count of chr_up_rank.
	/// </summary>
	private int lv_base_data_get (GameLib app, int get_stat, int idx, int lv)
	{
		int wk;
		if (lv < 99) {
			// Integer percent, truncated before the flat amount is added. For stat 0, character 3
			// at level 0: 20 * 129 / 100 = 25, plus 0, gives 25.
			wk = (stat_tbl [lv] [get_stat] * lvup_par_tbl [chr_up_rank [idx] [get_stat]] / 100) + chr_stat_hosei [idx] [get_stat];
		} else {
			// Levels from 99 up reuse row 98 and add a fixed step per level, and level 99 already
			// gets one step. For stat 1, character 1 at level 99: 56 * 108 / 100 = 60, plus 0,
			// plus 1 * 7 gives 67.
			wk = (stat_tbl [98] [get_stat] * lvup_par_tbl [chr_up_rank [idx] [get_stat]] / 100) + chr_stat_hosei [idx] [get_stat];
			if (get_stat == 0)
				wk += (lv + 1 - 99) * KEY_DIR_ANA_ALL;
			else if (get_stat == 1)
				wk += (lv + 1 - 99) * 7;
			else
				wk += (lv + 1 - 99) * 2;
		}
		// The halving comes after the level-99 steps, so it applies to them too. Odd results round
		// down, e.g. 25 becomes 12.
		if (get_stat == 0 && app.scr_hensu [KEY_DIR_6] >= 92) {
			wk /= 2;
		}
		return wk;
	}

	/// <summary>
	/// Rebuilds all six stats from the character's level (scr_hensu[738 + idx], counted from 0),
	/// refills the two current values and moves the experience target. exp_flg 0 adds the next step
	/// to the target, 2 replaces it, and any other value leaves it alone.
	/// </summary>
	private void lvup_dat_set (GameLib app, int idx, int exp_flg)
	{
		// Stat 0 can reach 99999, which does not fit in one short slot. It is always written and
		// read through the *2 helpers, using its second slots at 1123, 1131 and 1139 plus the
		// character.
		sint_set2 (app, app.scr_hensu, 402 + idx, 1123 + idx, lv_base_data_get (app, 0, idx, app.scr_hensu [738 + idx]));
		// Mode 1 with num 0 changes nothing in the equipment part: it re-applies the caps and runs
		// all_stat_add. Each stat's base must be written before its own call, and only the last
		// call sees all six new bases.
		stat_add_set (app, idx, 0, 0, 1);
		app.scr_hensu [418 + idx] = (short)lv_base_data_get (app, 1, idx, app.scr_hensu [738 + idx]);
		stat_add_set (app, idx, 1, 0, 1);
		app.scr_hensu [474 + idx] = (short)lv_base_data_get (app, 2, idx, app.scr_hensu [738 + idx]);
		stat_add_set (app, idx, 2, 0, 1);
		app.scr_hensu [490 + idx] = (short)lv_base_data_get (app, 3, idx, app.scr_hensu [738 + idx]);
		stat_add_set (app, idx, 3, 0, 1);
		app.scr_hensu [498 + idx] = (short)lv_base_data_get (app, 4, idx, app.scr_hensu [738 + idx]);
		stat_add_set (app, idx, 4, 0, 1);
		app.scr_hensu [506 + idx] = (short)lv_base_data_get (app, 5, idx, app.scr_hensu [738 + idx]);
		stat_add_set (app, idx, 5, 0, 1);
		// The stat-0 current value is filled to chr_para_get(8), which stat_add_set and
		// all_stat_add also use as its ceiling.
		sint_set2 (app, app.scr_hensu, 394 + idx, 1115 + idx, chr_para_get (app, idx, 8));
		// The stat-1 current value is filled to base + equipment + bonus (418, 554, 730). This has
		// to come after the stat_add_set calls, because all_stat_add writes the bonus at 730.
		app.scr_hensu [410 + idx] = (short)(app.scr_hensu [418 + idx] + app.scr_hensu [554 + idx] + app.scr_hensu [730 + idx]);
		if (app.scr_hensu [738 + idx] < 98) {
			if (exp_flg == 0) {
				// This is a running total: from stored level 1 the target grows by 30, and from
				// level 2 by 40.
				sint_add (app, app.scr_hensu, 746 + idx * 2, ply_next_lv [app.scr_hensu [738 + idx]]);
			} else if (exp_flg == 2) {
				sint_set (app, app.scr_hensu, 746 + idx * 2, ply_next_lv [app.scr_hensu [738 + idx]]);
			}
		} else if (app.scr_hensu [738 + idx] < 998) {
			// Hundred-level bucket. Levels 98 and 99 give 0, because C# division truncates toward
			// zero; level 250 gives 1.
			int wk = (app.scr_hensu [738 + idx] - 99) / 100;
			if (wk < 0)
				wk = 0;
			else if (wk >= ply_next_lv2.Length)
				wk = ply_next_lv2.Length - 1;
			if (exp_flg == 0) {
				sint_add (app, app.scr_hensu, 746 + idx * 2, ply_next_lv2 [wk]);
			} else if (exp_flg == 2) {
				sint_set (app, app.scr_hensu, 746 + idx * 2, ply_next_lv2 [wk]);
			}
		} else {
			// From level 998 the target is held at 0, whatever exp_flg is.
			sint_set (app, app.scr_hensu, 746 + idx * 2, 0);
		}
		chr_bskill_gauge_add_sub (app, idx, 900, 1);
	}

	/// <summary>
	/// Recomputes the percent bonus of stats 0–5 (stat_n) and the derived values 6 and 7
	/// (stat_s[6], stat_s[7]) from equipment, weapon parameters and skills. hp_mode 0 also lowers
	/// the two current values to their new totals; any other value leaves them where they are.
	/// </summary>
	private void all_stat_add (GameLib app, int chr, int hp_mode)
	{
		int i;
		int wk, mukou_flg, wep_type, up_num;
		int[] par = new int[8];
		// Index 4 pairs 586 with 960, and index 5 pairs 578 with 952. stat_add_set and get_stat
		// keep their own copies of these arrays, which must list the same addresses in the same
		// order.
		int[] stat_n = { 722, 730, 936, 944, 960, 952 };
		int[] stat_s = { 546, 554, 562, 570, 586, 578, 968, 976 };
		int[] stat_b = { 402, 418, 474, 490, 498, 506 };

		// Only the first four equipment slots are read.
		mukou_flg = 4;
		for (i = 0; i < 8; i++) {
			par [i] = 0;
		}
		for (i = 0; i < mukou_flg; i++) {
			if (i == 0) {
				// Slot 0 counts only ids 100 to 199 and also brings in the weapon's parameters.
				// The other slots accept 100 to 338.
				if (app.scr_hensu [soubi_idx_tbl [i] + chr] >= 100 && app.scr_hensu [soubi_idx_tbl [i] + chr] < 200) {
					for (wk = 0; wk < 8; wk++) {
						par [wk] += (int)equ_up_stat_tbl [(app.scr_hensu [soubi_idx_tbl [i] + chr] - 100)] [wk];
					}

					wep_type = app.scr_hensu [1694 + chr];
					// Four weapon entries, where parameter 10+wk names which par receives
					// parameter 2+wk. Codes 1–4 go to par[2..5], 5 to par[0] and 6 to par[1]; any
					// other code adds nothing.
					for (wk = 0; wk < 4; wk++) {
						switch (get_wep_param (app, wep_type, (10 + wk))) {
						case 1:
							up_num = get_wep_param (app, wep_type, (2 + wk));
							par [2] += up_num;
							break;
						case 2:
							up_num = get_wep_param (app, wep_type, (2 + wk));
							par [3] += up_num;
							break;
						case 3:
							up_num = get_wep_param (app, wep_type, (2 + wk));
							par [4] += up_num;
							break;
						case 4:
							up_num = get_wep_param (app, wep_type, (2 + wk));
							par [5] += up_num;
							break;
						case 5:
							up_num = get_wep_param (app, wep_type, (2 + wk));
							par [0] += up_num;
							break;
						case 6:
							up_num = get_wep_param (app, wep_type, (2 + wk));
							par [1] += up_num;
							break;
						}
					}
				}
			} else {
				if (app.scr_hensu [soubi_idx_tbl [i] + chr] >= 100 && app.scr_hensu [soubi_idx_tbl [i] + chr] < 339) {
					for (wk = 0; wk < 8; wk++) {
						par [wk] += (int)equ_up_stat_tbl [(app.scr_hensu [soubi_idx_tbl [i] + chr] - 100)] [wk];
					}
				}
			}
		}
		// Skills adjust par after equipment and before the floor below.
		get_skill_per_up (app, chr, par);
		for (i = 0; i < 8; i++) {
			// With par at -100 the bonus exactly cancels base plus equipment, so the percent step
			// can at worst bring a stat's total to 0.
			if (par [i] < -100)
				par [i] = -100;

			if (i < 6) {
				if (i == 0) {
					wk = sint_get2 (app, app.scr_hensu, (stat_b [i] + chr), (1123 + chr))
                                         + sint_get2 (app, app.scr_hensu, (stat_s [(i + 0)] + chr), (1131 + chr));
					// Here par is a bonus on top. Base + equipment of 250 with par 12 stores 30,
					// for a total of 280; par 0 stores 0.
					sint_set2 (app, app.scr_hensu, (stat_n [i] + chr), (1139 + chr), wk * par [i] / 100);
				} else {
					wk = (int)(app.scr_hensu [stat_b [i] + chr] + app.scr_hensu [stat_s [(i + 0)] + chr]);
					app.scr_hensu [stat_n [i] + chr] = (short)(wk * par [i] / 100);
				}
				if (i == 0) {
					wk = chr_para_get (app, chr, 8);
					// The cap is met by shrinking the bonus, so base and equipment stay as stored.
					if (wk >= 99999) {
						sint_set2 (app, app.scr_hensu, (stat_n [i] + chr), (1139 + chr), 99999 - (sint_get2 (app, app.scr_hensu, (stat_b [i] + chr), (1123 + chr)) + sint_get2 (app, app.scr_hensu, (stat_s [(i + 0)] + chr), (1131 + chr))));
					}
					// chr_para_get(8) is compared with chr_para_get(6). When 6 is higher, the
					// current value at 394 is lowered to 8.
					if (hp_mode == 0 && chr_para_get (app, chr, 8) < chr_para_get (app, chr, 6)) {
						sint_set2 (app, app.scr_hensu, (394 + chr), (1115 + chr), chr_para_get (app, chr, 8));
					}
				} else if (i == 1) {
					wk = app.scr_hensu [stat_b [i] + chr] + app.scr_hensu [stat_s [(i + 0)] + chr] + app.scr_hensu [stat_n [i] + chr];
					// The 9999 cap also keeps these sums within short range for the casts.
					if (wk > 9999) {
						app.scr_hensu [stat_n [i] + chr] = (short)(9999 - (app.scr_hensu [stat_b [i] + chr] + app.scr_hensu [stat_s [(i + 0)] + chr]));
					}
					if (hp_mode == 0 && (app.scr_hensu [stat_b [i] + chr] + app.scr_hensu [stat_s [(i + 0)] + chr] + app.scr_hensu [stat_n [i] + chr]) < app.scr_hensu [(410 + chr)]) {
						app.scr_hensu [(410 + chr)] = (short)(app.scr_hensu [stat_b [i] + chr] + app.scr_hensu [stat_s [(i + 0)] + chr] + app.scr_hensu [stat_n [i] + chr]);
					}
				} else {
					wk = app.scr_hensu [stat_b [i] + chr] + app.scr_hensu [stat_s [(i + 0)] + chr] + app.scr_hensu [stat_n [i] + chr];
					if (wk > 9999) {
						app.scr_hensu [stat_n [i] + chr] = (short)(9999 - (app.scr_hensu [stat_b [i] + chr] + app.scr_hensu [stat_s [(i + 0)] + chr]));
					}
				}
			} else {
				// Index 6 starts from the full stat-2 total and index 7 from the full stat-3
				// total. Stats 2 and 3 must have their bonus computed first, which the loop order
				// gives.
				wk = app.scr_hensu [stat_b [2 + (i - 6)] + chr] + app.scr_hensu [stat_s [(2 + (i - 6))] + chr] + app.scr_hensu [stat_n [2 + (i - 6)] + chr];
				if (app.scr_hensu [soubi_idx_tbl [i - 6] + chr] >= 100 && app.scr_hensu [soubi_idx_tbl [i - 6] + chr] < 339) {
					if (i == 6) {
						// For index 6, slot 0 adds the weapon attack; for index 7, slot 1 adds the
						// amr_def_tbl amount.
						wk += get_equ_wep_atk (app, chr, 3);
					} else {
						wk += (int)amr_def_tbl [(app.scr_hensu [soubi_idx_tbl [i - 6] + chr] - 200)];
					}
				}
				// Unlike stats 0–5, par scales the whole value here rather than adding to it. A
				// value of 150 with par 20 stores 30, and par 0 stores 0.
				app.scr_hensu [stat_s [i] + chr] = (short)(wk * par [i] / 100);
			}
		}
	}

	/// <summary>
	/// Changes the equipment part (stat_s) of one stat, then caps the total and the current value.
	/// Mode 0 sets num, and mode 1 adds num and reruns all_stat_add. Any other mode re-reads the
	/// level base, for stats 2 to 5. idx 6 and above are ignored.
	/// </summary>
	private void stat_add_set (GameLib app, int chr, int idx, int num, int mode)
	{
		int wk;
		int[] stat_n = { 722, 730, 936, 944, 960, 952 };
		int[] stat_s = { 546, 554, 562, 570, 586, 578 };
		int[] stat_b = { 402, 418, 474, 490, 498, 506 };

		if (idx >= 6) {
			return;
		}
		if (mode == 0) {
			if (idx == 0) {
				// Mode 0 writes without a cap here; the cap at the end of the method still
				// applies.
				sint_set2 (app, app.scr_hensu, (stat_s [idx] + chr), (1131 + chr), num);
			} else {
				app.scr_hensu [stat_s [idx] + chr] = (short)num;
			}
		} else if (mode == 1) {
			if (idx == 0) {
				sint_add2 (app, app.scr_hensu, (stat_s [idx] + chr), (1131 + chr), num);
				wk = sint_get2 (app, app.scr_hensu, (stat_b [idx] + chr), (1123 + chr)) + sint_get2 (app, app.scr_hensu, (stat_s [idx] + chr), (1131 + chr));
				// Only base + equipment is capped here. The final block repeats the cap with the
				// bonus included, after all_stat_add has run.
				if (wk > 99999) {
					sint_set2 (app, app.scr_hensu, (stat_b [idx] + chr), (1123 + chr), 99999 - sint_get2 (app, app.scr_hensu, (stat_s [idx] + chr), (1131 + chr)));
				}
			} else {
				app.scr_hensu [stat_s [idx] + chr] = (short)(app.scr_hensu [stat_s [idx] + chr] + num);
				wk = app.scr_hensu [stat_b [idx] + chr] + app.scr_hensu [stat_s [idx] + chr];
				if (wk > 9999) {
					app.scr_hensu [stat_b [idx] + chr] = (short)(9999 - app.scr_hensu [stat_s [idx] + chr]);
				}
			}
			all_stat_add (app, chr, 0);
		} else {
			if (idx >= 6) {
				return;
			}
			if (idx <= 1) {
				int __wk = -1;
				if (__wk >= 0) {
					int mode_n;
					mode_n = 0;
					if (mode_n != 0) {
						app.scr_hensu [stat_b [idx] + chr] = (short)(lv_base_data_get (app, idx, chr, app.scr_hensu [738 + chr]));
						if (idx == 0) {
							wk = app.scr_hensu [stat_b [idx] + chr] + app.scr_hensu [stat_s [idx] + chr];
							if (wk > 99999) {
								app.scr_hensu [stat_b [idx] + chr] = (short)(99999 - (app.scr_hensu [stat_s [idx] + chr]));
							}
						} else {
							wk = app.scr_hensu [stat_b [idx] + chr] + app.scr_hensu [stat_s [idx] + chr];
							if (wk > 9999) {
								app.scr_hensu [stat_b [idx] + chr] = (short)(9999 - (app.scr_hensu [stat_s [idx] + chr]));
							}
						}
						app.scr_hensu [stat_n [idx] + chr] = (short)((app.scr_hensu [stat_b [idx] + chr] + app.scr_hensu [stat_s [idx] + chr]) * mode_n / 100);
					}
				}
			} else {
				// The base is taken fresh from the level tables, dropping any earlier cap
				// adjustment.
				app.scr_hensu [stat_b [idx] + chr] = (short)(this.lv_base_data_get (app, idx, chr, app.scr_hensu [738 + chr]));
			}
		}
		// Caps reduce the base, not the bonus or the equipment part. The current value (394 for
		// stat 0, 410 for stat 1) is pulled down to the new total.
		if (idx == 0) {
			wk = sint_get2 (app, app.scr_hensu, (stat_b [idx] + chr), (1123 + chr))
                             + sint_get2 (app, app.scr_hensu, (stat_s [idx] + chr), (1131 + chr))
                             + sint_get2 (app, app.scr_hensu, (stat_n [idx] + chr), (1139 + chr));
			if (wk > 99999) {
				sint_set2 (app, app.scr_hensu, (stat_b [idx] + chr), (1123 + chr), 99999 - (sint_get2 (app, app.scr_hensu, (stat_s [idx] + chr), (1131 + chr)) + sint_get2 (app, app.scr_hensu, (stat_n [idx] + chr), (1139 + chr))));
			}
			if ((sint_get2 (app, app.scr_hensu, (stat_b [idx] + chr), (1123 + chr)) + sint_get2 (app, app.scr_hensu, (stat_s [idx] + chr), (1131 + chr)) + sint_get2 (app, app.scr_hensu, (stat_n [idx] + chr), (1139 + chr))) < sint_get2 (app, app.scr_hensu, (394 + chr), (1115 + chr))) {
				sint_set2 (app, app.scr_hensu, (394 + chr), (1115 + chr), (sint_get2 (app, app.scr_hensu, (stat_b [idx] + chr), (1123 + chr)) + sint_get2 (app, app.scr_hensu, (stat_s [idx] + chr), (1131 + chr)) + sint_get2 (app, app.scr_hensu, (stat_n [idx] + chr), (1139 + chr))));
			}
		} else if (idx == 1) {
			wk = app.scr_hensu [stat_b [idx] + chr] + app.scr_hensu [stat_s [idx] + chr] + app.scr_hensu [stat_n [idx] + chr];
			if (wk > 9999) {
				app.scr_hensu [stat_b [idx] + chr] = (short)(9999 - (app.scr_hensu [stat_s [idx] + chr] + app.scr_hensu [stat_n [idx] + chr]));
			}
			if ((app.scr_hensu [stat_b [idx] + chr] + app.scr_hensu [stat_s [idx] + chr] + app.scr_hensu [stat_n [idx] + chr]) < app.scr_hensu [(410 + chr)]) {
				app.scr_hensu [(410 + chr)] = (short)(app.scr_hensu [stat_b [idx] + chr] + app.scr_hensu [stat_s [idx] + chr] + app.scr_hensu [stat_n [idx] + chr]);
			}
		} else {
			wk = app.scr_hensu [stat_b [idx] + chr] + app.scr_hensu [stat_s [idx] + chr] + app.scr_hensu [stat_n [idx] + chr];
			if (wk > 9999) {
				app.scr_hensu [stat_b [idx] + chr] = (short)(9999 - (app.scr_hensu [stat_s [idx] + chr] + app.scr_hensu [stat_n [idx] + chr]));
			}
		}
	}

	/// <summary>
	/// Mode 0 returns the full total. Mode 2 returns base + equipment without the percent bonus.
	/// Any other mode returns the level base recomputed from the tables plus equipment, ignoring
	/// the stored base.
	/// </summary>
	private int get_stat (GameLib app, int chr, int idx, int mode)
	{
		int[] stat_n = { 722, 730, 936, 944, 960, 952 };
		int[] stat_s = { 546, 554, 562, 570, 586, 578 };
		int[] stat_b = { 402, 418, 474, 490, 498, 506 };

		if (mode == 0) {
			if (idx == 0) {
				return (sint_get2 (app, app.scr_hensu, (stat_b [idx] + chr), (1123 + chr))
				     + sint_get2 (app, app.scr_hensu, (stat_s [idx] + chr), (1131 + chr))
				     + sint_get2 (app, app.scr_hensu, (stat_n [idx] + chr), (1139 + chr)));
			} else {
				return (app.scr_hensu [stat_b [idx] + chr] + app.scr_hensu [stat_s [idx] + chr] + app.scr_hensu [stat_n [idx] + chr]);
			}
		} else if (mode == 2) {
			int[] wind;
			wind = new int[5];
			int temp = 0;
			int stat;
			if (idx == 0) {
				stat = sint_get2 (app, app.scr_hensu, (stat_b [idx] + chr), (1123 + chr)) + sint_get2 (app, app.scr_hensu, (stat_s [idx] + chr), (1131 + chr));
			} else {
				stat = app.scr_hensu [stat_b [idx] + chr] + app.scr_hensu [stat_s [idx] + chr];
			}
			return stat;
		} else {
			if (idx == 0) {
				return (lv_base_data_get (app, idx, chr, app.scr_hensu [738 + chr]) + sint_get2 (app, app.scr_hensu, (stat_s [idx] + chr), (1131 + chr)));
			} else {
				return (lv_base_data_get (app, idx, chr, app.scr_hensu [738 + chr]) + app.scr_hensu [stat_s [idx] + chr]);
			}
		}
	}

	/// <summary>
	/// Picks the treasure tier for the cell the player stands on and sets emy_takara_num. Returns
	/// -1 where the group's entry is -1, or when the cell's group is negative off the sea.
	/// </summary>
	private int haichi_kibako_idx (GameLib app)
	{
		int ret = -1;
		int emx, emy, i, num;
		// Two sbytes per monster group: the top tier, then the count. There are 61 pairs, so the
		// group number must be 0 to 60.
		sbyte[] setumei =	{	-1,	-1,	-1,	-1,
				0,	1 ,	0,	1 ,	0,	1 ,	0,	1 ,
				1,	1 ,	2,	1 ,	2,	1 ,	2,	1 ,
				3,	1 ,	3,	1 ,	4,	1 ,	5,	1 ,
				5,	1 ,	5,	1 ,	5,	1 ,	5,	1 ,
				5,	1 , 	-1,	-1,	-1,	-1,	0,	1 ,
				0,	1 ,	0,	1 ,	0,	1 ,	0,	1 ,
				0,	1 ,	0,	1 ,	1,	1 ,	1,	1 ,
				1,	1 ,	1,	1 ,	1,	1 ,	1,	1 ,
				1,	1 ,	2,	1 ,	2,	1 ,	2,	1 ,
				2,	1 ,	3,	1 ,	3,	1 ,	3,	1 ,
				3,	1 ,	3,	1 ,	4,	1 ,	4,	1 ,
				4,	1 ,	4,	1 ,	4,	1 ,	0,	1 ,
				2,	1 ,	0,	1 ,	2,	1 ,	3,	1 ,
				5,	1 ,	5,	1 ,	5,	1 ,	5,	1 ,
				-1,	1 , 	-1,	1 , 	-1,	1 ,

				};

		emx = app.gchr_x [app.plyIdx] / app.map_cel_size;
		emy = app.gchr_y [app.plyIdx] / app.map_cel_size;
		num = monster_group_get (app, emx, emy);
		// At sea the group comes from sea_monster_group_get, even when the map cell holds a
		// negative value.
		if (num >= 0 || app.scr_flg [KEY_DIR_23] == 1) {
			if (app.scr_flg [KEY_DIR_23] == 1) {
				num = sea_monster_group_get (app, emx, emy);
			}
			sbyte h = setumei [num * 2];
			ret = h;
			sbyte curr_idx = h;
			app.emy_takara_num = setumei [num * 2 + 1];
			// Each step keeps the current tier when srnd % 100 is below 75 and otherwise drops
			// one, with 0 as the floor. With a top tier of 3: 3 at 75%, 2 at 18.75%, 1 at about
			// 4.7%, 0 at about 1.6%. A tier of -1 skips the loop.
			for (i = 0; i < curr_idx; i++) {
				if ((((srnd (app) % 100) < 75) || (ret == 0))) {
					break;
				} else {
					ret--;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Same table and roll as haichi_kibako_idx, but for rocks, setting emy_iwa_num. Editing one
	/// table does not change the other.
	/// </summary>
	private int haichi_iwa_idx (GameLib app)
	{
		int ret = -1;
		int 	emx, emy, i, num;
		sbyte[] setumei =	{	-1,	-1,	-1,	-1,
				0,	1 ,	0,	1 ,	0,	1 ,	0,	1 ,
				1,	1 ,	2,	1 ,	2,	1 ,	2,	1 ,
				3,	1 ,	3,	1 ,	4,	1 ,	5,	1 ,
				5,	1 ,	5,	1 ,	5,	1 ,	5,	1 ,
				5,	1 , 	-1,	-1,	-1,	-1,	0,	1 ,
				0,	1 ,	0,	1 ,	0,	1 ,	0,	1 ,
				0,	1 ,	0,	1 ,	1,	1 ,	1,	1 ,
				1,	1 ,	1,	1 ,	1,	1 ,	1,	1 ,
				1,	1 ,	2,	1 ,	2,	1 ,	2,	1 ,
				2,	1 ,	3,	1 ,	3,	1 ,	3,	1 ,
				3,	1 ,	3,	1 ,	4,	1 ,	4,	1 ,
				4,	1 ,	4,	1 ,	4,	1 ,	0,	1 ,
				2,	1 ,	0,	1 ,	2,	1 ,	3,	1 ,
				5,	1 ,	5,	1 ,	5,	1 ,	5,	1 ,
				-1,	1 , 	-1,	1 , 	-1,	1 , 	};

		emx = app.gchr_x [app.plyIdx] / app.map_cel_size;
		emy = app.gchr_y [app.plyIdx] / app.map_cel_size;
		// Reads map_emy_data directly, the same value monster_group_get returns.
		num = app.map_emy_data [emx] [emy];
		if (num >= 0 || app.scr_flg [KEY_DIR_23] == 1) {
			if (app.scr_flg [KEY_DIR_23] == 1) {
				num = sea_monster_group_get (app, emx, emy);
			}
			sbyte h = setumei [num * 2];
			ret = h;
			sbyte curr_idx = h;
			app.emy_iwa_num = setumei [num * 2 + 1];
			for (i = 0; i < curr_idx; i++) {
				if ((((srnd (app) % 100) < 75) || (ret == 0))) {
					break;
				} else {
					ret--;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Returns 0 when the party's average level reaches the area's scaled monster level. Returns 1
	/// when it doesn't, when area is negative, or when area lies beyond map_monster_lv_tbl.
	/// </summary>
	private int monster_lv_chk (GameLib app, int area)
{
		int ret = 1;
		int 	i;
		int 	ave = 0;
		int 	cnt = 0;
		// Sea groups replace area only while scr_hensu[299] is at most 2, the range
		// sea_monster_group_get can index.
		if (app.scr_flg [KEY_DIR_23] == 1 && app.scr_hensu [299] <= 2) {
			area = sea_monster_group_get (app, app.gchr_x [app.plyIdx] / app.map_cel_size, app.gchr_y [app.plyIdx] / app.map_cel_size);
		}
		if (area >= 0) {
			for (i = 0; i < 6; i++) {
				// Party slots 269 to 274 hold a character index and are negative when empty.
				// Levels are stored from 0, hence the +1.
				if (app.scr_hensu [269 + i] >= 0) {
					ave += app.scr_hensu [738 + app.scr_hensu [269 + i]] + 1;
					cnt++;
				}
			}
			// This needs at least one filled party slot. With none, cnt is 0 and the division
			// throws DivideByZeroException.
			ave = ave / cnt;
			// Example: area 14 has level 30. With scr_flg[140] at 1 the bar is 30 * 75 / 100 = 22,
			// so an average of 22 passes.
			if (area < map_monster_lv_tbl.Length && ave >= (map_monster_lv_tbl [area] * slv_late[(int)app.scr_flg[140]] / 100)) {
				ret = 0;
			}
		}

		return ret;
	}

	/// <summary>
	/// Twice the gap between the party's average level and the area's scaled monster level, or 0
	/// when area is negative or beyond the table. The empty-party rule of monster_lv_chk applies
	/// here too.
	/// </summary>
	private int monster_lv_chk_sub (GameLib app, int area)
	{
		int ret = 0;
		int 	i;
		int 	ave = 0;
		int 	cnt = 0;
		if (app.scr_flg [KEY_DIR_23] == 1 && app.scr_hensu [299] <= 2) {
			area = sea_monster_group_get (app, app.gchr_x [app.plyIdx] / app.map_cel_size, app.gchr_y [app.plyIdx] / app.map_cel_size);
		}
		if (area >= 0) {
			for (i = 0; i < 6; i++) {
				if (app.scr_hensu [269 + i] >= 0) {
					ave += app.scr_hensu [738 + app.scr_hensu [269 + i]] + 1;
					cnt++;
				}
			}
			ave = ave / cnt;
			if (area < map_monster_lv_tbl.Length) {
				// An average of 25 against a bar of 22 gives 3, returned as 6; an average of 20
				// gives -2, returned as -4.
				ret = (ave - (map_monster_lv_tbl [area] * slv_late[(int)app.scr_flg[140]] / 100));
			}
		}

		return ret * 2;
	}

	/// <summary>
	/// scr_hensu[299] indexes a three-entry table, so it must be 0 to 2. All entries are equal, so
	/// the result is KEY_DIR_ANA_ALL - 1, or KEY_DIR_ANA_ALL once scr_hensu[KEY_DIR_8] reaches 5.
	/// </summary>
	private int sea_monster_group_get (GameLib app, int emx, int emy)
	{
		int[] wp_type_tbl = { KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL, KEY_DIR_ANA_ALL };
		int ret = wp_type_tbl [(int)app.scr_hensu [299]] - 1;
		if (app.scr_hensu [KEY_DIR_8] >= 5)
			ret = KEY_DIR_ANA_ALL;

		return ret;
	}

	private int monster_group_get (GameLib app, int emx, int emy)
	{
		int ret = app.map_emy_data [emx] [emy];

		return ret;
	}

	private int abs (int num)
	{
		// int.MinValue has no positive counterpart. Negating it wraps in unchecked code, so it
		// comes back unchanged.
		if (num < 0) {
			num *= -1;
		}
		return num;
	}

	private float absf (float num)
	{
		if (num < 0) {
			num *= -1f;
		}
		return num;
	}

	/// <summary>
	/// Fixed-point multiply with KEY_DIR_2 fraction bits. The product is formed in long so it
	/// cannot overflow before the shift, and the result is then cut to int.
	/// </summary>
	private int fixmul (GameLib app, long x, long y)
	{
		return (int)((x * y) >> KEY_DIR_2);
	}

	/// <summary>
	/// Fixed-point divide, with x widened before the shift. A y of 0 throws DivideByZeroException.
	/// </summary>
	private int fixdiv (GameLib app, long x, long y)
	{
		return (int)((x << KEY_DIR_2) / y);
	}

	private void j_drawString (GameLib app, string str, int x, int y, int flg)
	{
		if ((flg & 1) != 0) {
			_drawStringWidthCenter (str, x, y);
		} else {
			_drawStringWidth (str, x, y);
		}
	}

	/// <summary>
	/// type bits: 1 centres on x, 2 draws twice one pixel apart, 4 outlines in huti_col, 8 adds a
	/// shadow in shadow_col. Only the first of 2, 4 and 8 that is set applies. y is moved down by
	/// app.fonty.
	/// </summary>
	private void drawString_sub (GameLib app, string str, int x, int y, int type)
	{
		int flg = 0;
		if((type & 1)!=0){
			flg|=1;
		}
		if ((type & 2) != 0) {
			j_drawString (app, str, x, y + app.fonty, flg);
			j_drawString (app, str, x + 1, y + app.fonty, flg);
		} else if ((type & 4) != 0) {
			// Outline: the text is drawn 2 pixels left, up, right and down before the main pass.
			_setColor (app.huti_col);
			j_drawString (app, str, x - 2, y + app.fonty, flg);
			j_drawString (app, str, x, y + app.fonty - 2, flg);
			j_drawString (app, str, x + 2, y + app.fonty, flg);
			j_drawString (app, str, x, y + app.fonty + 2, flg);

			// _setColor does not update now_col, so now_col still holds the text colour to restore
			// after the outline pass.
			__setColor (app, shared_data.now_col);
			j_drawString (app, str, x, y + app.fonty, flg);
		} else if ((type & 8) != 0) {
			_setColor (app.shadow_col);
			j_drawString (app, str, x + 1, y + 1 + app.fonty, flg);

			__setColor (app, shared_data.now_col);
			j_drawString (app, str, x, y + app.fonty, flg);
		} else {
			j_drawString (app, str, x, y + app.fonty, flg);
		}
	}

	/// <summary>
	/// Same effects, one character at a time with a fixed advance of ofx. Centring moves x left by
	/// half the run: 5 characters at ofx 12 start 30 pixels left of x.
	/// </summary>
	private void drawString_sub (GameLib app, string str, int x, int y, int type, int ofx)
	{
		int i;
		int flg = 0;
		if ((type & 1) != 0) {
			x -= str.Length * ofx / 2;
		}
		// str.Length counts UTF-16 units, so a character outside the basic plane is drawn as two
		// halves.
		for (i = 0; i < str.Length; i++) {
			if ((type & 2) != 0) {
				// flg stays 0, so each character is placed by its left edge.
				j_drawString (app, str.Substring(i,1), x, y + app.fonty, flg);
				j_drawString (app, str.Substring(i,1), x + 1, y + app.fonty, flg);
			} else if ((type & 4) != 0) {
				_setColor (app.huti_col);
				j_drawString (app, str.Substring(i,1), x - 2, y + app.fonty, flg);
				j_drawString (app,  str.Substring(i,1), x, y + app.fonty - 2, flg);
				j_drawString (app,  str.Substring(i,1), x + 2, y + app.fonty, flg);
				j_drawString (app,  str.Substring(i,1), x, y + app.fonty + 2, flg);

				__setColor (app, shared_data.now_col);
				j_drawString (app, str.Substring(i,1), x, y + app.fonty, flg);
			} else if ((type & 8) != 0) {
				_setColor (app.shadow_col);
				j_drawString (app, str.Substring(i,1), x + 1, y + 1 + app.fonty, flg);

				__setColor (app, shared_data.now_col);
				j_drawString (app, str.Substring(i,1), x , y + app.fonty, flg);
			} else {
				j_drawString (app, str.Substring(i,1), x , y + app.fonty, flg);
			}
			x += ofx;
		}
	}

	/// <summary>
	/// Same tile lookup as id_drawImageNum, but written with drawAtPointMapBuff_Write.
	/// </summary>
	private void drawImageNum (GameLib app, int idx, int x, int y)
	{
		if (idx >= SYS_KEY_BUTTON_ON) {
			return;
		}
		int fx = (idx % app.map_cel_line_x) * app.map_cel_size;
		int fy = (idx / app.map_cel_line_x) * app.map_cel_size;
		drawAtPointMapBuff_Write (shared_data.map_write_texture, x, y, fx, fy, app.map_cel_size, app.map_cel_size, 1);
	}

	private void _drawImageNum (GameLib app, int idx, int x, int y)
	{
		java__drawImageNum (idx, x, y);
	}

	/// <summary>
	/// An ellipse with radii rx and ry, drawn as a rounded rectangle whose corners span its whole
	/// width and height.
	/// </summary>
	private void fillCircle (GameLib app, int x, int y, int rx, int ry)
	{
		fillRoundRect (x - rx, y - ry, rx * 2, ry * 2, rx * 2, ry * 2);
	}

	/// <summary>
	/// alpha_mode 0 gives draw flag 1, 1 gives 2, and any other value gives 3. fillTriangleHalf and
	/// drawCircleHalf use the same mapping.
	/// </summary>
	private void fillRectHalf (GameLib app, int x, int y, int z, int wh, int ht, int color)
	{
		if(shared_data.alpha_mode==0) {
			fillRectPoly (x, y, z, wh, ht, color, 1);
		} else if(shared_data.alpha_mode==1) {
			fillRectPoly (x, y, z, wh, ht, color, 2);
		} else {
			fillRectPoly (x, y, z, wh, ht, color, 3);
		}
	}

	private void fillRectPoly (int x, int y, int z, int wh, int ht, int color, int flg)
	{
		int[] col_tbl = { color };
		drawPoly_col (x, y, wh, ht, 0, col_tbl, col_tbl.Length, flg);
	}

	private void fillTriangleHalf (GameLib app, int x1, int y1, int x2, int y2, int x3, int y3, int z, int color)
	{
		if (shared_data.alpha_mode == 0) {
			fillTrianglePoly (x1, y1, x2, y2, x3, y3, z, color, 1);
		} else if (shared_data.alpha_mode == 1) {
			fillTrianglePoly (x1, y1, x2, y2, x3, y3, z, color, 2);
		} else {
			fillTrianglePoly (x1, y1, x2, y2, x3, y3, z, color, 3);
		}
	}

	private void fillTrianglePoly (int x1, int y1, int x2, int y2, int x3, int y3, int z, int color, int flg)
	{
		int[] col_tbl = { color };
		int[] par = { x1, y1, x2, y2, x3, y3 };
		drawTriangle_col (par, par.Length, 0, col_tbl, col_tbl.Length, flg);
	}

	private void drawLinePoly (int x, int y, int x2, int y2, int z, int color, int flg)
	{
		// The colour unpacks as red above KEY_DIR_2, green from bits 8–15 and blue from bits 0–7,
		// each masked to 0–255.
		setColor ((int)(color >> KEY_DIR_2) & 255, (int)(color >> 8) & 255, (int)(color >> 0) & 255, 0);
		_drawLine (x, y, x2, y2);
	}

	private void drawCircleHalf (GameLib app, int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max)
	{
		if (shared_data.alpha_mode == 0) {
			drawCirclePoly (rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 1);
		} else if (shared_data.alpha_mode == 1) {
			drawCirclePoly (rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 2);
		} else {
			drawCirclePoly (rx, ry, cen_x, cen_y, z, color, fast_angle, angle_max, 3);
		}
	}

	/// <summary>
	/// Draws the arc as straight segments KEY_DIR_4 apart, with cos_get and sin_get results divided
	/// by _KEY_DIR_2. The last segment starts at or below angle_max, so it may end up to one step
	/// past it. A fast_angle above angle_max draws nothing.
	/// </summary>
	private void drawCirclePoly (int rx, int ry, int cen_x, int cen_y, int z, int color, int fast_angle, int angle_max, int flg)
	{
		for (int angle = fast_angle; angle <= angle_max; angle += KEY_DIR_4) {
			int angle2 = angle + KEY_DIR_4;

			int sx1 = (int)(cos_get (angle) * rx / _KEY_DIR_2);
			int sy1 = (int)(sin_get (angle) * ry / _KEY_DIR_2);
			int sx2 = (int)(cos_get (angle2) * rx / _KEY_DIR_2);
			int sy2 = (int)(sin_get (angle2) * ry / _KEY_DIR_2);

			drawLinePoly ((int)(sx1 + cen_x), (int)(sy1 + cen_y), (int)(sx2 + cen_x), (int)(sy2 + cen_y), z, color, flg);
		}
	}

	/// <summary>
	/// Sets the colour and records it in now_col, so drawString_sub can restore it.
	/// </summary>
	private void __setColor (GameLib app, int col)
	{
		_setColor (col);
		shared_data.now_col = col;
	}

	private void setHutiColor (GameLib app, int col)
	{
		app.huti_col = col;
	}

	private void setShadowColor (GameLib app, int col)
	{
		app.shadow_col = col;
	}

	private void draw_ptn_key2 (GameLib app, string str, int x, int y, int key, int idx, int csr, int sel)
	{
		draw_ptn_key_sub (app, str, x, y, 248, 78, key, idx, csr, sel);
	}

	private void draw_ptn_key (GameLib app, string str, int x, int y, int key, int idx, int csr)
	{
		draw_ptn_key_sub (app, str, x, y, 248, 78, key, idx, csr, 0);
	}

	/// <summary>
	/// A menu button: a window frame, a centred shadowed label and a touch area. draw_ptn_key and
	/// draw_ptn_key2 size it 248 by 78.
	/// </summary>
	private void draw_ptn_key_sub (GameLib app, string str, int x, int y, int w, int h, int key, int idx, int csr, int sel)
	{
		int flag;
		int flag2;
		int wk = 100;

		__setColor (app, 0xffffff);
		setShadowColor(app, 0);
		if (icade_active && csr == idx && app.sys_save[KEY_DIR_17] != 0) {
			wk = icade_col_par_get ();
		}
		flag = 1;
		flag2 = 1;
		// The cursor highlight appears only while sys_save[KEY_DIR_17] is non-zero. 16385 keeps
		// bit value 1 and adds 16384, and the label turns yellow.
		if (csr == idx && app.sys_save[KEY_DIR_17] != 0) {
			flag = 16385;
			__setColor (app, 0xffff00);
		}
		// This is checked after the cursor, so a selected button gets grey text even under the
		// cursor. 32768 is added to whichever frame flag is set.
		if (sel != 0) {
			flag |= 32768;
			__setColor (app, 0xb4b4b4);
		}
		window_draw (app, x, y, w, h, flag, flag2, 100);

		setFont (0, KEY_DIR_18);
		// Type 9 is centred (1) with a shadow (8), and each character advances KEY_DIR_12.
		drawString_sub (app, str, x + w / 2, (y + KEY_DIR_2 + 2) + 4, 9, KEY_DIR_12);
		// The font is set back to (0, KEY_DIR_10), so the next text is not drawn at the label
		// size.
		setFont (0, KEY_DIR_10);
		sys_key_req_num_tag (idx, 1);
		// The touch area covers the same rectangle as the frame.
		sys_key_req (key, x, y, w, h, 1, 2);
	}
}
