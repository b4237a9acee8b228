/*
 * Fault detail type; its Message property is the only data it carries.
 */
namespace SyveVan {
    public class IxtadorServiceFault {
        public string Message { get; set; }
    }
}
