namespace Nucleus_GateWay
{
}
