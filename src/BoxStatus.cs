/// <summary>
/// Three unlock states for a box, stored as integers 0 to 2.
/// </summary>
public enum BoxStatus {
	WaitUnlock = 0,
	Unlocking = 1,
	Unlocked = 2,
}
