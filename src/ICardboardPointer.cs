using UnityEngine;

/// An interface to be implemented by all Cardboard Gaze Pointer behaviors.
/// The regular Cardboard Gaze Pointer is provided without the need for any
/// interfaces. However, if you would like to customize gaze behavior, you
/// can create a script that implements this interface to do so.
public interface ICardboardPointer {
  /// Executes when this Pointer is enabled by CardboardGazePointer.
  void OnGazeEnabled();

  /// Executes when this Pointer is disabled by CardboardGazePointer.
  void OnGazeDisabled();

  /// Called by CardboardGazePointer when the user begins to look at a valid
  /// GameObject.
  ///
  /// @param camera The camera rendering the scene.
  /// @param targetObject The object being looked at.
  /// @param intersectionPosition The 3d position of the gaze intersection.
  void OnGazeStart(Camera camera, GameObject targetObject,
                   Vector3 intersectionPosition);

  /// Called by CardboardGazePointer while the user looks at a valid
  /// GameObject.
  ///
  /// @param camera The camera rendering the scene.
  /// @param targetObject The object being looked at.
  /// @param intersectionPosition The 3d position of the gaze intersection.
  void OnGazeStay(Camera camera, GameObject targetObject,
                  Vector3 intersectionPosition);

  /// Called by CardboardGazePointer when the user's look ends.
  ///
  /// @param camera The camera rendering the scene.
  /// @param targetObject The object being looked at.
  void OnGazeExit(Camera camera, GameObject targetObject);

  /// Executes when trigger is pressed.
  ///
  /// @param camera Camera that the trigger was pressed from.
  void OnGazeTriggerStart(Camera camera);

  /// Executes when trigger is released.
  ///
  /// @param camera Camera that the trigger was released from.
  void OnGazeTriggerEnd(Camera camera);
}
