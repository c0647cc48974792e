/*
 * Provides lazy access to a strongly typed service: getService<T> first lets the subclass create
 * the service, then casts the stored object to T. EntityServiceAdapter<T> fetches the instance
 * from ServiceFactory on first use and keeps it in _service for every later call.
 */
using System;
using System.Web;
using VALRELIO.Org.Biz;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Action
{
    /// <summary>
    /// 服务适配器基类
    /// </summary>
    public abstract class ServiceAdapter
    {
        protected object _service;
       

        /// <summary>
        /// get service interface
        /// </summary>
        /// <typeparam name="T">service interface type</typeparam>
        /// <returns></returns>
        public T getService<T>()
        {
            getService();
            // The cast throws InvalidCastException if the stored service does not implement T; for
            // an interface T, a _service that was never created comes back as null.
            return (T)_service;
        }

        /// <summary>
        /// create service
        /// </summary>
        /// <returns></returns>
        protected virtual void getService()
        {

        }
    }
        
   

    /// <summary>
    /// Entity Service Adapter
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class EntityServiceAdapter<T> : ServiceAdapter, IserviceAdapter
        where T : IStronglyTypedService
    {
        protected override void getService()
        {
            if (_service == null)
            {
                try
                {
                    // If the factory throws, _service stays null and the exception propagates, so
                    // the next call tries the factory again.
                    _service = ServiceFactory.GetService<T>();
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            base.getService();
        }
    }

}
