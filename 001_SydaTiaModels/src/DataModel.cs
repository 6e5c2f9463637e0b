/*
 * Empty base class for response data; the ResultWithData generics require their type argument to
 * derive from it.
 */
namespace SydaTia.Models {
    public class DataModel {

    }
}
