/*
 * Empty base class that the account and app services derive from; it adds nothing.
 */
using SydaTia.Service;
using Newtonsoft.Json;
using SydaTia.Models.Request;
using SydaTia.Models.Response;
using SydaTia.ViewModels;
namespace SydaTia.ServiceLogic
{
    public class BaseService
    {
    }
}
