/// <summary>
/// A stage's world; the value indexes GameState.StageDatas and picks the dog chain "Cat" + (value + 1).
/// </summary>
public enum StageType { Normal, Winter }

/// <summary>
/// Tutorial steps in the order they are played; the code compares steps by this order.
/// </summary>
public enum NoobStepType { Start, BuyOne, BuyTwo, Merge1, Merging1, Race1, Wait1, Back, Open, Merge2, Merging2, Race2, Wait2, DogShop, IceWorld, NoobCompleted }

public enum BoxState { Empty, Idle, Dragging, Merging, Swapping, IsOnRace, Backing, Booking, IsCage }

public enum BoxImageState { Normal, Selected, Overlap }

public enum BoardState { Normal, Full }

public enum CageType { Cage, CageBlue, CageGold, CageOrange, CageRed, CageWater }

public enum DogeRunState { Normal, Fast, Accelerate, Clicked }
