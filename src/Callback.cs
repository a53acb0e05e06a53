/*
 * Delegate types the game passes around for callbacks.
 */
public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T1, T2>(T1 arg1, T2 arg2);
public delegate bool Bool_Callback();
