/*
 * Gives any implementing object a readable and writable integer uid.
 */
using System;


namespace Dralavia
{
    public interface IUIDObject
    {
        Int32 uid
        {
            get;
            set;
        }
    }
}
