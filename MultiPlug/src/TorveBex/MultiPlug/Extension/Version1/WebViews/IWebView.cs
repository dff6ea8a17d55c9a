using MultiPlug.Base.Http;

namespace TorveBex.MultiPlug.Extension.Version1.WebViews
{
    public interface IGetHandler
    {
        string Route { get; }

        Response Get( ContextGet theContext );
    }

    /// <summary>
    /// Unlike IGetHandler, this also exposes a settable Context.
    /// </summary>
    public interface IPostHandler
    {
        string Route { get; }

        PostResponseBase Post( ContextPost theContext );
        
        ContextPost Context { get; set; }
    }

    /// <summary>
    /// What a post handler answers; PostResponseBase implements it.
    /// </summary>
    public interface IPostResponse
    {
    }
}
