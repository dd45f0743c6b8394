/// <summary>
/// Predicate delegate: takes a T and returns bool; contravariant in T.
/// </summary>
public delegate bool Handler<in T>(T request);
