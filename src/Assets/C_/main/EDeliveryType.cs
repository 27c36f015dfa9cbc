// The kinds of gift-box messages (Protocol_CloverList_.type), as PopupGift tells them apart.
public enum EDeliveryType
{
	eHonkombu = 10,			// a friend asks for a clover
	eSystemMessage = 99,
	eGiftItemStart = 200,	// 100-199 gems
	eGiftCherryStart = 300,	// 200-299 cherries
	eGiftFPStart = 400,		// 300-399 friend points
	eGiftCloverStart = 500,	// 400-499 clovers
	eHauri = 500,			// 500-508 items (Global._freeItem[0..8])
	eHauriHalf,
	eLight,
	eLightHalf,
	eFire,
	eFireHalf,
	eHiryu,
	eHiryuHalf,
	eIce,
	eHauriStart = 600,
	ePresent = 600,
	ePresent_Random = 601,
	eFPMessage = 701,
	eJewelHelp = 702,
	eGiftSend = 1000,
	ePresent1Year = 2200,
}

// The result of a server command (CommandManager's ret).
public enum EFunctionResult
{
	eSuccess = 1,
}
