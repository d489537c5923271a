Shader "Mirror/OpaqueRender" {}
