/// The game keys (states, mission events, objectives) of the current scene; Globals makes a fresh
/// set for each scene.
public class CMLGameKeys {}
