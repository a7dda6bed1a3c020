public enum AudioClipType
{
	bgm_normalBattle = 0,
	bt_activeSkill = 1,
	bt_navigation = 2,
	bt_pagePop = 3,
	feverSet = 4,
	spinFeverGage = 5,
	fx_goldGet = 6,
	fx_active_drain = 7,
	fx_active_shieldBreak = 8,
	fx_active_weaponBreak = 9,
}
