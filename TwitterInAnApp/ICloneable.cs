/*
 * Generic clone contract that returns the implementing type instead of object.
 */
using System;

namespace TwitterInAnApp
{
    public interface ICloneable<T> : ICloneable where T : ICloneable<T>
    {
        new T Clone();
    }
}
