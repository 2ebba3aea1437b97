/*
 * Declares contracts for working with an SDK. ISupervisorCore groups setup steps, and
 * IinteractionEntity sends calls by function name with loose object arguments and takes replies as
 * JSON strings.
 */
using UnityEngine;
using CommonWorkFlow;
using SimpleJson;

namespace CommonWorkFlow.SDKManager
{
    public interface ISupervisorCore
    {
        void initSupervisor();                                   // as management level 
        void DeployPlatform();                                   // Deploy platform info 
        void DeployUsefullFunc();                                // DeployUseFunc - optional
        void DeployStatistical();                                // Deploy statistical - optional as SDK call back 
    }

    public interface IinteractionEntity                          // an Interface defined communication method 
    {
        void init();                                             // Initial communication entity 
        void InvokeSDKFunc(string Funcname, params object[] args); // Receive front a message and call SDK Function 
        void ReceiveMessage(string json);                          // Receive message From SDK , with back up json string from CallBack  
        
        // virtually it do the same thing , But wrapper function handle the sdk callback while other interface 
        void DeployFunc(string Funcname, params object[] args);                        // care only function name and final exec method 
        /// <summary>
        /// Because args is params object[], a call that passes a lambda or a
        /// Callback&lt;JsonObject&gt; after the name resolves to this overload, not to the one
        /// above.
        /// </summary>
        void DeployFunc(string Funcname, Callback<JsonObject> _cb, params object[] args);
    }

}
