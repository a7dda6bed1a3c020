public enum SupportLanguage
{
	kEnglish = 0,
	kKorean = 1,
	kJapanese = 2,
	kChineseSC = 3,
	kChineseTC = 4,
	kRussian = 5,
	kFrench = 6,
	kDutch = 7,
	kSpanish = 8,
	kPortuguese = 9,
}
