/// <summary>
/// Plain enumerations of game-wide choices: Bezier control point modes, cars, analytics hit types,
/// music tracks, parental-control gestures, sound effects and start minigames.
/// </summary>
public enum BezierControlPointMode {
	Free,
	Aligned,
	Mirrored
}

public enum CarsNames {
	PINCAR_RED,
	PINCAR_ORANGE,
	PINCAR_YELLOW,
	PINCAR_ZEBRA,
	MONSTER_RED,
	MONSTER_BLUE,
	MONSTER_GREEN,
	HIDING_GREEN,
	HIDING_YELLOW,
	GOGANS_CROC,
	GOGANS_WOLF,
	GOGANS_RHINO,
	GOGANS_TIGER
}

public enum GoogleAnalyticsHitType {
	PAGEVIEW,
	APPVIEW,
	EVENT,
	TRANSACTION,
	ITEM,
	SOCIAL,
	EXCEPTION,
	TIMING
}

public enum MusicsNames {
	MAIN_MENU,
	IN_GAME1,
	IN_GAME2,
	IN_GAME3
}

public enum PARENTAL_CONTROL_GESTURE {
	SWIPE_UP,
	SWIPE_DOWN,
	SWIPE_LEFT,
	SWIPE_RIGHT,
	/// <summary>
	/// GESTURES_NUM equals 4, the count of the swipe values before it, so GESTURE_FAILED falls
	/// outside that count.
	/// </summary>
	GESTURES_NUM,
	GESTURE_FAILED
}

public enum SoundsNames {
	BOING_1,
	BOING_2,
	BOING_3,
	BOOST,
	CAMERA_SWOOSH,
	CLACSON_1,
	CLACSON_2,
	CLACSON_3,
	CLICK_1,
	CLICK_2,
	CLICK_3,
	END_GAME_BONUS,
	LAP_FINISHED,
	OVERTAKE_1,
	OVERTAKE_2,
	STAR_PICKUP_1,
	STAR_PICKUP_2,
	STAR_PICKUP_3,
	CAR_SELECTION,
	PICTURE_TAKEN
}

public enum StartMinigames {
	PULLBACK,
	PUSH,
	STARTERTAP,
	PLANE
}
