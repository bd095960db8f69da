/*
 * Enumerates four copy modes: once, move, continuous and sync.
 */
namespace Vellenor;

internal enum CopyHow
{
    Once,
    Move,
    Continuous,
    Sync
}
