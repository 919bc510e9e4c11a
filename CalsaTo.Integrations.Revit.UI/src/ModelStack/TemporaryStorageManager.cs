/*
 * Declares how a temporary directory is created and its path returned, how a given directory is
 * deleted, and how general cleanup is done.
 */
namespace CalsaTo.Integrations.Revit.UI.ModelStack;

public interface TemporaryStorageManager
{
    string Create();
    void Delete(string directory);
    void CleanUp();
}
