namespace API {
  public enum MessageType {
    Message,
    Alert,
  }
}
