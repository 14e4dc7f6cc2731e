/// <summary>
/// Callback的类型
/// </summary>
public delegate void Callback();
/// <summary>
/// The generic overloads carry one, two or three typed arguments and return nothing.
/// </summary>
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
