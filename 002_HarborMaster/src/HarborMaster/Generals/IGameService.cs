using System;
using SimpleJSON;

using Dralavia;


namespace HarborMaster.Generals
{
    public delegate void SimpleDelegate1<T>(T parameter);

    public delegate void SimpleDelegate2<T, U>(T parameter1, U parameter2);
}

namespace HarborMaster 
{
    public interface IGameService
	{
		void ReInit();

		void Update(Single _timeElapsed);

        IGameServiceRequest CreateRequest();
	}


	/// <summary>
	/// Callbacks receive a CAsyncResponse, and the same delegate instance must be passed to remove
	/// one.
	/// </summary>
	public interface IAsyncRequest
	{
		// add a callback.  Callee is responsible for ensuring this gameobject does not go out of scope prior to the callback to avoid bad things happening.
		void AddCallback(Action<CAsyncResponse> _callback);

		// remove a callback
		void RemoveCallback(Action<CAsyncResponse> _callback);

		// object will destroy after this callback returns.  Necessary to avoid destruction while this callback is inside a signal that it does not know about.
		void Destroy();
	}

	/// <summary>
	/// Request obtained from IGameService.CreateRequest. The data-taking calls accept SimpleJSON
	/// nodes.
	/// </summary>
	public interface IGameServiceRequest : IAsyncRequest
	{
        void SignIn();

        void UpdateGameData(JSONNode _data);

        void RequestForeignHarbor(JSONNode _data);

        void KeepAlive();
	}

	public class COkResponse : CAsyncResponse
    {
        /// <summary>
        /// NAME is a compile-time constant, so assemblies that use it keep the old value until they
        /// are rebuilt.
        /// </summary>
        public const String NAME = "OkResponse";
	}
}
