/*
 * Extends the shared page contract with one method returning a BusinessObjectPaper.
 */
using RenlaRa.BusinessLayer;

namespace RenlaRa.PresentationLayer
{
    public interface IEditPage : IPage
    {
        BusinessObjectPaper GetBOPaper();
    }
}
