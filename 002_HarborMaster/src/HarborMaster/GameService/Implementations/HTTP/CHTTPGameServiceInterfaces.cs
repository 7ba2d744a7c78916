/*
 * Callback type that receives the finished WWW object of an HTTP request.
 */
using UnityEngine;
using HarborMaster;

using Dralavia;
namespace HarborMaster.GameService.Implementations.HTTP
{
    public delegate void OnRequestResponeDelegate(WWW data);
}
