/*
 * Declares a step that, when invoked, returns the next step, or null.
 */
namespace Lantario;

public delegate LantarioStep? LantarioStep();
