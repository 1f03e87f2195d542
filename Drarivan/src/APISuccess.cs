/*
 * Declares a generic callback that takes a result of type T and returns nothing.
 */
using UnityEngine;

public delegate void APISuccess<T>( T ret );
