namespace Photon
{
    public interface ICustomType
    {
        void Serialize(CustomTypeBuffer buffer);

        void Deserialize(CustomTypeBuffer buffer);
    }
}
