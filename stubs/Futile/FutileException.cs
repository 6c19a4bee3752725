// Stand-in for Futile's FutileException (Futile 2D framework): thrown for misuse, such as asking
// for an atlas element or a font that was never loaded.
using System;

public class FutileException : Exception
{
    public FutileException(string message) : base(message)
    {
    }
}
