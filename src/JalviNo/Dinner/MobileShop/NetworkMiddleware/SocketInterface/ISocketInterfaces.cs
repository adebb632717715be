/*
 * Six member-less interfaces that a type implements only to carry the tag; they add no methods or
 * state.
 */
namespace JalviNo.Dinner.MobileShop.NetworkMiddleware.SocketInterface
{
    // Socket 通道的服务标记接口
    public interface IConfig { }
    public interface IDisCounts { }
    public interface IQueuingNum { }
    public interface ISocketOrder { }
    public interface ISocketTable { }
    public interface ISocketDishWarn { }
}
