// Stand-in for the Google.ProtocolBuffers library: four files import the namespace and call nothing in it.
namespace Google.ProtocolBuffers
{
}
