/*
 * Declares one generic method that returns a service by type.
 */
using System;
using VALRELIO.Org.Services;

namespace VALRELIO.Org.Action
{
    public interface IserviceAdapter
    {
        T getService<T>();
    }
}
