Shader "Effect/Xray" {}
