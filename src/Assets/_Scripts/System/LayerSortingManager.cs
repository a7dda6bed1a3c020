using PelbeLor.Library;

// Created with the other managers at start; nothing in the game sorts through it.
public class LayerSortingManager : TMonoSingleton<LayerSortingManager>
{
}
