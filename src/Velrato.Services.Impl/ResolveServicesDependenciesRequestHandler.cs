using Velrato.Core.Interfaces;
using Velrato.Services.Interfaces;

namespace Velrato.Services.Impl
{
}
