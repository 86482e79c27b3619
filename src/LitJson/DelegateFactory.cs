/*
 * Callback that creates a new IJsonWrapper and takes no arguments.
 */
namespace LitJson
{
    public delegate IJsonWrapper WrapperFactory();
}
